// Stand-in for the SocialConnector plugin (the device's share sheet): prints the post it would hand over.
public static class SocialConnector
{
    public static void Share(string text, string url = null, string imagePath = null)
    {
        // One line: line breaks of the post are shown as \n.
        UnityEngine.Engine.Print("[Share] text: \"" + OneLine(text) + "\" url: \"" + OneLine(url)
            + "\" image: " + (imagePath ?? string.Empty));
    }

    private static string OneLine(string s)
    {
        return (s ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n");
    }
}
