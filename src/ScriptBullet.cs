using UnityEngine;

public class ScriptBullet : MonoBehaviour {
    public GameObject[] color;

	// Use this for initialization
	void Start () {

    }

    /// <summary>
    /// Shows only color[val]. A val outside the array hides every colour.
    /// </summary>
    public void SetColor(int val) {
        for (int i = 0; i < color.Length; i++)
        {
            if (i == val)
            {
                color[i].gameObject.SetActive(true);
            }
            else
            {
                color[i].gameObject.SetActive(false);
            }
        }
    }
    // Update is called once per frame
    void Update () {
	
	}
}
