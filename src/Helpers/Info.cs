namespace Template.Helpers
{
    /// <summary>
    /// Described entry; sets such as ClipSet derive from it and are looked up by description.
    /// </summary>
    [System.Serializable]
    public class Info
    {
        public string description;
    }
}
