// The console host: helpers that build scene and prefab objects in code, as the scene files would hold them.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Stands in for an EventTrigger on the enemy area: its click, drag and drag-exit calls.</summary>
public class HostEventTrigger : MonoBehaviour
{
    public UnityEvent onClick = new UnityEvent();
    public UnityEvent onDrag = new UnityEvent();
    public UnityEvent onDragExit = new UnityEvent();
}

public static class Build
{
    public static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component => Make(name, parent).AddComponent<T>();

    public static Text Label(Transform parent, string name, string text)
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A button (with its Image) whose click calls method on target, with an optional fixed argument.</summary>
    public static Button Button(Transform parent, string name, UnityEngine.Object target, string method, object argument = null, string label = null)
    {
        var go = Make(name, parent);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        Call(b.onClick, target, method, argument);
        if (label != null) Label(go.transform, "Text", label);
        return b;
    }

    public static void Call(UnityEventBase ev, UnityEngine.Object target, string method, object argument = null)
    {
        if (argument == null) ev.AddPersistentListener(target, method);
        else ev.AddPersistentListener(target, method, argument);
    }

    /// <summary>Adds the call to a button that the script already has in one of its fields.</summary>
    public static Button OnClick(Button b, UnityEngine.Object target, string method, object argument = null)
    {
        Call(b.onClick, target, method, argument);
        return b;
    }

    /// <summary>
    /// Creates a child, named after the field, for every serialized reference field of the script
    /// that is still null (a GameObject or a UI component), as the scene file would hold one.
    /// </summary>
    public static T Wire<T>(T script, params string[] skip) where T : Component
    {
        for (var t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                if (Array.IndexOf(skip, f.Name) >= 0 || f.GetValue(script) != null) continue;
                object value = Child(f.FieldType, f.Name, script.transform);
                if (value != null) f.SetValue(script, value);
            }
        }
        return script;
    }

    private static object Child(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject)) return Make(name, parent);
        if (type == typeof(InputField))
        {
            var go = Make(name, parent);
            var field = go.AddComponent<InputField>();
            field.textComponent = Add<Text>("Text", go.transform);
            return field;
        }
        if (type == typeof(Slider))
        {
            var slider = Add<Slider>(name, parent);
            slider.maxValue = 10;
            slider.wholeNumbers = true;
            return slider;
        }
        if (type == typeof(Image) || type == typeof(Text) || type == typeof(ScrollRect) || type == typeof(TextMeshProUGUI)
            || type == typeof(TrailRenderer))
            return Make(name, parent).AddComponent(type);
        return null;
    }

    public static T Field<T>(object script, string name)
    {
        var f = script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return (T)f.GetValue(script);
    }

    public static void SetField(object script, string name, object value)
    {
        var f = script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        f.SetValue(script, value);
    }

    public static Collider2D Collider(GameObject go, float radius)
    {
        var c = go.AddComponent<Collider2D>();
        c.radius = radius;
        return c;
    }
}
