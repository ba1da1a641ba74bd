namespace DRAVATRO.Audio
{
    /// <summary>
    /// If you are using SoundMan, and you don't want to create a new script and name your events
    /// just add their names here. They will be unused for any other Audio System (default is AudioID_Global)
    /// </summary>
    public enum AudioID_SoundMan
    {
        /// <summary>
        /// As in AudioID_Global, NONE is value zero and the default for an unassigned field.
        /// </summary>
        NONE,

        SomeEvent,
        SomeOtherEvent
    }
}
