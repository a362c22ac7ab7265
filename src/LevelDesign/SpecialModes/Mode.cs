namespace LevelDesign.SpecialModes
{
    /// <summary>
    /// The special race modes; ModesUtils maps each one to its component and display name.
    /// </summary>
    public enum Mode
    {
        Big,
        Moon,
        MegaJump,
        BigHead,
        GoPro
    }
}
