/*
 * Audio soundbank identifiers with NONE first; warnings for obsolete members are suppressed here.
 */
#pragma warning disable 612

namespace DRAVATRO.Audio
{
    public enum AudioBankID
    {
        NONE,
        CustomCircuit_Soundbank,
        General_Soundbank,
        Menu_Soundbank,
        Race_Soundbank,
        Vehicle_SoundBank
    };
}
