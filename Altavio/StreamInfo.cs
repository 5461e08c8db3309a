using System;

namespace Altavio
{
    /// <summary>One server instance as NetCmd's INFO message describes it.</summary>
    public class StreamInfo
    {
        public enum EStreamType { STREAMTYPE_AX, STREAMTYPE_AAC, STREAMTYPE_MP3 }

        public EStreamType eStreamType;
        public bool bActive;
        /// <summary>Number of output streams of an encoder.</summary>
        public int nServersCount;
        public String strName;
        public String strAudioSource;
        public String strCalraraPreset;
        public String strAudioDest;
        public String strListenUrl;
    }

    /// <summary>Network status of one output stream, from NetCmd's STATUS message.</summary>
    public class StreamUpdateInfo
    {
        public bool bSuccess;
        public String strType;
        public String strName;
        public String strStatus;
        public String strErrorMessage;
    }

    /// <summary>Meter bar heights of a running instance, from NetCmd's PMETERS message.</summary>
    public class PresetMeters
    {
        public byte inL, inR, outL, outR;
        public byte wbMeter, loMeter, midMeter, hiMeter;
        public bool wbControl, loControl, midControl, hiControl;
        public byte finL, finR;
    }
}
