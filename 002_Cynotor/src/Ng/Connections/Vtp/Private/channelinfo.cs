/*
 * Per-channel record for VTP. It holds a channel number fixed at construction, a transport type, a
 * lifecycle state whose changes are traced, an opaque connection reference and RTP sequencing
 * counters. A new instance starts as TYPE_TCP with no connection reference and in STATE_FREE,
 * which is the enum's default value.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp.Private
{
	public class ChannelInfo
	{
	    public enum ChannelTypeEnum
	    {
	        TYPE_TCP = 0,
	        TYPE_RTP = 1,
	        TYPE_RTP_VAR_PAYLOAD = 2   
	    }
	
        public enum StateEnum
        {
            STATE_FREE,                  // Indicates that the Channel is vacant.
            STATE_ACTIVE,                // Indicates that the Channel is in use.
            STATE_WAIT_ON_END,           // Indicates that the Channel is going to be removed after getting an Endpoint response
            STATE_WAIT_ON_END_CANCELLED, // The connection endtime could not be sent - ignore this channel until activity received from the other peer
	    }
	   
        public ChannelTypeEnum Type { get ; set ; }
        
        public StateEnum State
        {
            set
            {
                // Only real transitions are traced. Assigning the current state again does
                // nothing.
                if (_state != value)
                {
                    using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "State"))
                    {
                        cynotor.ng.logtrace.FwTraceFunctionParameter (Activity.Vtp, "channel  ", Channel);
                        // State is read before _state is assigned, so this trace line logs the
                        // previous value.
                        cynotor.ng.logtrace.FwTraceFunctionParameter (Activity.Vtp, "old state", State);
                        cynotor.ng.logtrace.FwTraceFunctionParameter (Activity.Vtp, "new state", value);
                        _state = value;
                    }
                }
            }
            get
            {
                return _state;
            }
        }
        private StateEnum _state;        
        
        /// <summary>
        /// The setter is private, so a channel number cannot change after construction.
        /// </summary>
        public short Channel { get ; private set ; }

        public object ConnectionReference { get; set; }

        /// <summary>
        /// Each channel gets its own Rtp instance, with every counter starting at zero.
        /// </summary>
        public Rtp rtp = new Rtp();

        public ChannelInfo (short channel)
        {
            Channel             = channel;        
            Type                = ChannelTypeEnum.TYPE_TCP;
            ConnectionReference = null;
        }

        /// <summary>
        /// Produces three lines, each ending with Environment.NewLine, for example "channel:3",
        /// "state:  STATE_ACTIVE" and "type:   TYPE_TCP".
        /// </summary>
        public override string ToString()
        {
            using (CLogTrace.FwFunctionEntry (Activity.Vtp, this, "ToString"))
            {	
                string description = "";
                description += string.Format ("channel:{0}{1}", Channel,  System.Environment.NewLine);
                description += string.Format ("state:  {0}{1}", State,    System.Environment.NewLine);
                description += string.Format ("type:   {0}{1}", Type,     System.Environment.NewLine);
                return description;
            }
        }

        /// <summary>
        /// Mutable counters that callers update directly. The fields are public and have no
        /// validation.
        /// </summary>
        public class Rtp
        {
	        public byte  previousSequence;
	        public short emulatedSequence;
	        public int   payloadSize;
	        public int   samplesPerFrame;

	        // sequencing for variable payload rtp
	        public short     previousEmulatedSequence;
	        public int       emulatedTimestamp;
	    }
    }
}
