using UnityEngine;

/// <summary>
/// Dati scriptable per aggiungere una feature readme di base dentro unity, è fatto da zero quindi puoi modificarlo senza essere vincolato.
/// </summary>
public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public Section[] sections;
    public bool loadedLayout;

    [System.Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
