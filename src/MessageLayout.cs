/// <summary>
/// Layout of the messages between the tablet and the central unit. Every reply from the central
/// starts with one of these codes, followed by the data that belongs to it.
/// </summary>
public class MessageLayout
{
    public enum MessageState : byte
    {
        empty                  = 0,
        newMenuPlayArea        = 1,
        newMenuStructure       = 2,
        dataCallibrate         = 3,
        newMenuPins            = 4,
        menuSystemStatus       = 5,
        newMenuFeedback        = 6,
        newMenuPlayStatus      = 7,
        newMenuMacAddress      = 8,
        newMenuBeamerPower     = 9,
        newMenuStopLoading     = 10,
        newMenuDetectionOffset = 11,
        newMenuDetectionSize   = 12,
        newMenuDSoftStatus     = 13,
        newMenuSettingsData    = 14
    }
}
