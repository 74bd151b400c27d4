using System.Collections.Generic;
using BelviLix.Plugins.Models.Spaces;

namespace BelviLix.Plugins.Services
{
    /// <summary>
    /// Platform part of the room commands: selecting rooms and storing their settings.
    /// </summary>
    public abstract class SpaceService
    {
        /// <summary>
        /// Returns the handles of the selected rooms; an empty list when the user cancels.
        /// </summary>
        public abstract List<string> SelectRooms(RoomSelectionType selectionType, double roomHeight);

        /// <summary>
        /// Stores the settings on the room under the key that GetRoomSettings reads.
        /// </summary>
        public abstract void SaveRoomSettings(string roomId, RoomSettings settings);
    }
}
