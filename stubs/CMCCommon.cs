// Stand-in for the lab's CMCCommon library (outside code): the audio property names and values,
// written from InterpretingControl's calls.
namespace CMCCommon
{
	/// <summary>
	/// Audio property names and values of the audio server.
	/// </summary>
	public class CMCCommonDefs
	{
		public const string CMC_AUDIO_MIC_MUTE = "MicMute";
		public const string CMC_AUDIO_SPEAKER_MUTE = "SpeakerMute";
		public const string CMC_AUDIO_STREAM_SOURCE_TYPE = "StreamSourceType";
		public const string CMC_AUDIO_CONNECTION_TYPE = "ConnectionType";
		public const string CMC_AUDIO_CONNECTION_TYPE_NETWORK = "Network";
		public const string CMC_AUDIO_STREAM_LOOPBACK = "StreamLoopback";
		public const string CMC_AUDIO_STREAM_CAPTURE_DEVICE = "StreamCaptureDevice";
		public const string CMC_AUDIO_RECORD_TO = "RecordTo";
		public const string CMC_AUDIO_RECORD_TO_STUDENT_CH = "StudentChannel";
	}
}
