/*
 * Holds the fixed strings the panel and its tests share, in four groups. Resource keys are each
 * followed by the default text used when a resource manager returns no text for that key. Text
 * joints and the two-digit format compose captions and labels. Skin image names pick embedded
 * images, and state property names are the keys under which values travel through the state
 * manager. As the tests expect, "Interpreter" + Comma + "Ch" + Colon + 3 formatted with
 * Format2Digit gives "Interpreter, Ch: 03".
 */
namespace InterpretingControl
{
	/// <summary>
	/// Resource keys with their default texts, skin image names and state property names of STSView.
	/// </summary>
	public class TextIds
	{
		#region Resource keys and default texts
		/// <summary>
		/// Each key is followed by its fallback text; the tests give a resource manager that
		/// answers null for absent keys and expect these defaults back.
		/// </summary>
		public const string CaptionDelegate = "CaptionDelegate";
		public const string CaptionDelegateText = "Delegate";
		public const string CaptionInterpreter = "CaptionInterpreter";
		public const string CaptionInterpreterText = "Interpreter";
		public const string CaptionObserver = "CaptionObserver";
		public const string CaptionObserverText = "Observer";
		public const string CaptionPresetId = "CaptionPresetId";
		public const string CaptionPresetIdText = "Ch";
		public const string Default = "Default";
		public const string DefaultText = "Default";
		public const string None = "None";
		/// <summary>
		/// Shown as the tooltip of preset 0 and, as the tests expect, as the interpreters label
		/// when the current channel has no interpreter left.
		/// </summary>
		public const string NoneControlToolTip = "None";
		/// <summary>
		/// As the tests expect, a text stored under this key becomes the tooltip of empty presets,
		/// and DefaultControlToolTip is used when the key has no text.
		/// </summary>
		public const string MoveUp = "MoveUp";
		public const string DefaultControlToolTip = "Press and hold to store the current channel";
		public const string PresetEmpty = "PresetEmpty";
		/// <summary>
		/// With channel 1 stored, PresetAssignedText gives "Channel 01", the tooltip the tests
		/// expect after a held press.
		/// </summary>
		public const string PresetAssigned = "PresetAssigned";
		/// <summary>Tooltip of a preset that holds a channel; {0} is the channel.</summary>
		public const string PresetAssignedText = "Channel {0:00}";
		public const string LanguageLabelText = "Language";
		public const string PresetIdLabelText = "Ch: 00";
		#endregion

		#region Text joints
		/// <summary>
		/// Interpreters are joined as name + LeftParen + language + RightParen, separated by Comma,
		/// giving "Anna (French), Carl (Spanish)" in the tests.
		/// </summary>
		public const string Colon = ": ";
		public const string Comma = ", ";
		public const string LeftParen = " (";
		public const string RightParen = ")";
		/// <summary>
		/// The custom numeric format pads to at least two digits: 3 gives "03", 12 stays "12", and
		/// 123 stays "123".
		/// </summary>
		public const string Format2Digit = "00";
		#endregion

		#region Skin images (each found by the ending of its embedded name)
		public const string ButtonInterpreterPrevNormal = "ButtonInterpreterPrevNormal.png";
		public const string ButtonInterpreterPrevHover = "ButtonInterpreterPrevHover.png";
		public const string ButtonInterpreterPrevClick = "ButtonInterpreterPrevClick.png";
		public const string ButtonInterpreterPrevUnclickable = "ButtonInterpreterPrevUnclickable.png";
		public const string ButtonInterpreterNextNormal = "ButtonInterpreterNextNormal.png";
		public const string ButtonInterpreterNextHover = "ButtonInterpreterNextHover.png";
		public const string ButtonInterpreterNextClick = "ButtonInterpreterNextClick.png";
		public const string ButtonInterpreterNextUnclickable = "ButtonInterpreterNextUnclickable.png";
		public const string ButtonPresetOriginalNormal = "ButtonPresetOriginalNormal.png";
		public const string ButtonPresetOriginalHover = "ButtonPresetOriginalHover.png";
		public const string ButtonPresetOriginalClick = "ButtonPresetOriginalClick.png";
		public const string ButtonPresetOriginalUnclickable = "ButtonPresetOriginalUnclickable.png";
		public const string ButtonRecordNormal = "ButtonRecordNormal.png";
		public const string ButtonRecordHover = "ButtonRecordHover.png";
		public const string ButtonRecordClick = "ButtonRecordClick.png";
		public const string ButtonRecordUnclickable = "ButtonRecordUnclickable.png";
		public const string ButtonMuteNormal = "ButtonMuteNormal.png";
		public const string ButtonMuteHover = "ButtonMuteHover.png";
		public const string ButtonMuteClick = "ButtonMuteClick.png";
		public const string ButtonMuteUnclickable = "ButtonMuteUnclickable.png";
		/// <summary>A preset image is a prefix, the preset number and the extension.</summary>
		public const string ButtonPresetNormalPrefix = "ButtonPresetNormal";
		public const string ButtonPresetHoverPrefix = "ButtonPresetHover";
		public const string ButtonPresetClickPrefix = "ButtonPresetClick";
		public const string ButtonPresetUnclickablePrefix = "ButtonPresetUnclickable";
		/// <summary>
		/// For preset 1 the normal image is "ButtonPresetNormal" + "1" + ".png", that is
		/// "ButtonPresetNormal1.png".
		/// </summary>
		public const string ButtonPresetImageExtension = ".png";
		#endregion

		#region State property names
		/// <summary>
		/// Values must match exactly, because handlers are hooked on the name string; the lab sets
		/// Role, PresetId, Language and InterpreterSessionId on each interpreter.
		/// </summary>
		public const string StatePresetIdName = "PresetId";
		public const string StateRoleName = "Role";
		public const string StateSessionIdName = "SessionId";
		public const string StateLanguageName = "Language";
		public const string StateInterpreterSessionIdName = "InterpreterSessionId";
		/// <summary>
		/// As the tests expect, true unmutes the interpreter's redirected delegates, turns on the
		/// player's monitoring and disables the toggle; false undoes all three.
		/// </summary>
		public const string StateRequestingCaptionName = "RequestingCaption";
		/// <summary>
		/// The panel publishes true when an interpreter switches to the original and removes it on
		/// Disable. The tests also expect a booth partner on the same preset sending true to switch
		/// this interpreter back.
		/// </summary>
		public const string StateOriginalListeningName = "OriginalListening";
		public const string StateCaptionOrInterpretationStartedName = "CaptionOrInterpretationStarted";
		public const string StateName = "Name";
		/// <summary>
		/// The value is a user rather than text: the lab stores Dave here, and the panel routes the
		/// interpreter's audio to that user.
		/// </summary>
		public const string StateDelegatesIfRedirectedDuringSessionName = "DelegatesIfRedirectedDuringSession";
		#endregion

		/// <summary>Part of the local audio loopback class room's name, in lower case.</summary>
		public const string LocalAudioLoopbackClassRoomIdentifier = "loopback";
	}
}
