/// <summary>
/// The lines of the language files' Texts, in their order; a member's value is its line's index.
/// </summary>
public enum Lines
{
    System_is_booting_,
    System_is_not_coupled_,
    Trying_to_reconnect_,
    _Analysing_hardware_,
    _Loading_software_,
    _Obtaining_beamer_status_,
    _Researching_ball_status_,
    _Researching_play_area_status_,
    _Getting_positions_from_pins_,
    Enter_your_PIN_
}
