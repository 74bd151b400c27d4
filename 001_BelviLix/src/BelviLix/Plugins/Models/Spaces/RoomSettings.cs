using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// The systems selected for a room, stored on the room object.
    /// </summary>
    public class RoomSettings
    {
        public string SupplySystemID { get; set; }
        public string ExtractSystemID { get; set; }
        public string HeatingSystemID { get; set; }
        public string CoolingSystemID { get; set; }

        /// <summary>
        /// Merges the settings of several rooms: a value is kept when all rooms have it, otherwise
        /// it is left null. An empty list gives empty settings.
        /// </summary>
        public RoomSettings Validate(List<RoomSettings> roomSettingsList)
        {
            return new RoomSettings
            {
                SupplySystemID = CommonValue(roomSettingsList, settings => settings.SupplySystemID),
                ExtractSystemID = CommonValue(roomSettingsList, settings => settings.ExtractSystemID),
                HeatingSystemID = CommonValue(roomSettingsList, settings => settings.HeatingSystemID),
                CoolingSystemID = CommonValue(roomSettingsList, settings => settings.CoolingSystemID)
            };
        }

        private static string CommonValue(List<RoomSettings> roomSettingsList, Func<RoomSettings, string> value)
        {
            if (roomSettingsList.Count == 0)
                return null;

            string first = value(roomSettingsList[0]);
            return roomSettingsList.TrueForAll(settings => value(settings) == first) ? first : null;
        }
    }
}
