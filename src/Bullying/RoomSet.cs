using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Bullying
{
    /// <summary>
    /// The look of one unit's room: its background and, per task, the room item's sprite and
    /// place.
    /// </summary>
    [Serializable]
    public class RoomSet
    {
        public int unitId;
        public Sprite backgroundSprite;
        public List<RoomItemSet> roomitemSets = new List<RoomItemSet>();

        /// <summary>
        /// Null when no item set has this task id.
        /// </summary>
        public RoomItemSet ReturnRoomItemSet(int taskId)
        {
            return roomitemSets.FirstOrDefault(item => item.taskId == taskId);
        }
    }

    /// <summary>
    /// One room item: the task it opens, its sprite and its anchored position in the room.
    /// </summary>
    [Serializable]
    public class RoomItemSet
    {
        public int taskId;
        public Sprite sprite;
        public float positionX;
        public float positionY;
    }
}
