/*
 * Serializable pairs of float and int bounds; nothing here ensures min ≤ max.
 */
namespace Template.Helpers
{
    [System.Serializable]
    public struct FloatMinMax
    {
        public float min;
        public float max;
    }

    [System.Serializable]
    public struct IntMinMax
    {
        public int min;
        public int max;
    }
}
