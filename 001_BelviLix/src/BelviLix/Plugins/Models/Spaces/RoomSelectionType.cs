namespace BelviLix.Plugins.Models.Spaces
{
    /// <summary>
    /// How a room is selected: by its tag and boundaries in the drawing, or by drawing it.
    /// </summary>
    public enum RoomSelectionType
    {
        RoomTagAndBoundaries,
        DrawRoom
    }
}
