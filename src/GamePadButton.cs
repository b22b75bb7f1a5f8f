namespace Charge
{
    /// <summary>
    /// The buttons that popups are told about; the values match Button's ButtonType_ constants.
    /// </summary>
    public enum GamePadButton
    {
        FaceDown = 0,
        Start = 4,
    }
}
