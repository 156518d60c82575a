/*
 * Names a sprite that TaskMemoryUI shows on the buttons of a matched pair, looked up by match id.
 */
using UnityEngine;

namespace Template.Bullying
{
    [System.Serializable]
    public class MemoryButtonSet
    {
        public string name;
        public Sprite correctSprite;
    }
}
