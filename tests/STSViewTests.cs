/*
 * Drives an STSView through the example's Lab, acting in two ways. As the local user, tests press
 * buttons by invoking their protected mouse handlers. As other machines, they set states and add
 * or remove users in the in-memory state manager. They then read private controls by field name
 * and the audio table, whose keys are "listener -> source" routes, session ids, and "session /
 * user" for properties under a session. Every Lab is disposed through its form, and Panel's
 * assembly attribute runs these tests one at a time.
 */
namespace InterpretingControl.Tests
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.Resources;
	using System.Windows.Forms;
	using ButtonToggleControl;
	using InterpretingControlExample;
	using STM.Objects;
	using Xunit;

	/// <summary>
	/// What the panel does, each use through the example's lab as a user and the lab see it, then
	/// the rules it rests on.
	/// </summary>
	public class STSViewTests
	{
		/// <summary>
		/// These are STSView field names reached by reflection. If a field is renamed, Panel.Get
		/// walks past object to a null type and throws at run time, not at compile time.
		/// </summary>
		private const string Prev = "buttonPrevInterpreter_";
		private const string Next = "buttonNextInterpreter_";
		private const string Toggle = "toggleCaptionOrInterpretation_";
		private const string Channel = "labelPresetIdData_";
		private const string Interpreters = "labelPresetIdLabel_";
		private const string Caption = "labelDelegateState_";

		#region Creation, connection, activity
		/// <summary>
		/// The panel is built with no state manager. Each of the eight image buttons must already
		/// hold a full image array; "images_" is a base-class field that Panel.Get finds by walking
		/// up the types.
		/// </summary>
		[Fact]
		public void CreatedWithEveryImageAndPresetTooltipAndDisabled()
		{
			using (STSView view = new STSView())
			{
				Assert.Equal(MainState.Disabled, view.ActivityState);
				foreach (string button in new[] { Prev, Next, "buttonPreset0", "buttonPreset1", "buttonPreset2",
					"buttonPreset3", "buttonMute_", Toggle })
				{
					Assert.All(Panel.Get<Image[]>(Panel.Get<object>(view, button), "images_"), Assert.NotNull);
				}
				Assert.Equal(TextIds.DefaultControlToolTip, Panel.Tooltip(view, "buttonPreset3"));
				Assert.Equal(TextIds.NoneControlToolTip, Panel.Tooltip(view, "buttonPreset0"));
			}
		}

		/// <summary>
		/// The Lab lists the loopback room first, and it holds the local user but no session.
		/// Finding "ellen -&gt; class" therefore shows the panel chose the room with the session.
		/// After disconnecting, a role change must leave the caption untouched.
		/// </summary>
		[Fact]
		public void ConnectsToMyClassRoomNotTheLoopbackListedFirstAndDisconnectsOnNull()
		{
			Lab lab = Panel.Enabled(Role.Delegate);
			using (lab.Form)
			{
				// My session is found in the class room: the loopback one holds me but not the session.
				Assert.Equal(false, lab.Stm.AudioOperationsInterface.Table["ellen -> class"]["SpeakerMute"]);
				Assert.Equal("Delegate", Panel.Text(lab.View, Caption));

				lab.View.SetSTMInterface(null);
				lab.SetState(lab.Me, TextIds.StateRoleName, Role.Observer);
				Assert.Equal("Delegate", Panel.Text(lab.View, Caption));
			}
		}

		/// <summary>
		/// The Lab is built without enabling, so the handler sees the first Enable. The second
		/// Enable must add no entry, which is why exactly four changes are expected.
		/// </summary>
		[Fact]
		public void CommandsSetTheActivityStateOnceAndStartAndStopTheAudio()
		{
			Lab lab = new Lab(Role.Interpreter);
			using (lab.Form)
			{
				List<MainState> changes = new List<MainState>();
				lab.View.OnActivityStateChanged += changes.Add;
				lab.View.SetCommand(CommandType.Enable);
				lab.View.SetCommand(CommandType.Enable);
				Assert.Equal("Ellen", Panel.Text(lab.View, "textBoxDelegateName_"));
				Assert.Contains("ellen-booth", lab.Stm.AudioOperationsInterface.Table.Keys);
				Panel.Press(lab.View, Toggle);
				// 1200 ms of holding stores the channel in preset 1; Disable must then reset the
				// tooltip to the default.
				Panel.Press(lab.View, "buttonPreset1", 1200);
				Assert.NotEqual(TextIds.DefaultControlToolTip, Panel.Tooltip(lab.View, "buttonPreset1"));

				lab.View.SetCommand(CommandType.Pause);
				lab.View.SetCommand(CommandType.Enable);
				// Enabled again, the indicator follows the toggle back to the interpretation.
				Assert.True(Panel.Visible(lab.View, "pictureBoxTranslationOn_"));
				lab.View.SetCommand(CommandType.Disable);
				Assert.Equal(new[] { MainState.Enabled, MainState.Paused, MainState.Enabled, MainState.Disabled },
					changes.ToArray());
				Assert.Equal(MainState.Disabled, lab.View.ActivityState);
				Assert.DoesNotContain("ellen-booth", lab.Stm.AudioOperationsInterface.Table.Keys);
				Assert.Equal(TextIds.DefaultControlToolTip, Panel.Tooltip(lab.View, "buttonPreset1"));
				Assert.Null(lab.Me.StateListInterface.GetProperty(TextIds.StateOriginalListeningName));
			}
		}
		#endregion

		#region Role and roster
		/// <summary>
		/// Ellen's preset 3 gives the caption "Interpreter, Ch: 03". Observer hides the toggle, and
		/// Role.None hides the whole view.
		/// </summary>
		[Fact]
		public void MyRoleDecidesWhatThePanelShows()
		{
			Lab lab = Panel.Enabled(Role.Interpreter);
			using (lab.Form)
			{
				Assert.Equal("Interpreter, Ch: 03", Panel.Text(lab.View, Caption));
				Assert.True(Panel.Visible(lab.View, "textBoxDelegateLanguage_"));

				lab.SetState(lab.Me, TextIds.StateRoleName, Role.Observer);
				Assert.Equal("Observer", Panel.Text(lab.View, Caption));
				Assert.False(Panel.Visible(lab.View, Toggle));

				lab.SetState(lab.Me, TextIds.StateRoleName, Role.None);
				Assert.False(lab.View.Visible);
			}
		}

		/// <summary>
		/// Prev from channel 0 goes to channel 1, Anna's. Carl joins with preset 1 and Anna's booth
		/// session, so both appear on the label. Removing Anna keeps channel 1 because Carl
		/// remains; removing Carl empties it, so the panel returns to channel 0 and ends the route.
		/// </summary>
		[Fact]
		public void InterpretersJoinTheRosterAndLeavingTheCurrentChannelEmptyGoesBackToTheOriginal()
		{
			Lab lab = Panel.Enabled(Role.Delegate);
			using (lab.Form)
			{
				Dictionary<string, PropertyBag> audio = lab.Stm.AudioOperationsInterface.Table;
				Panel.Press(lab.View, Prev);
				// Carl joins my channel before his session is known: I stay on it.
				User carl = new User("carl");
				lab.Stm.Add(lab.ClassRoom, carl);
				lab.SetState(carl, TextIds.StateRoleName, Role.Interpreter, TextIds.StatePresetIdName, 1,
					TextIds.StateName, "Carl", TextIds.StateLanguageName, "Spanish",
					TextIds.StateInterpreterSessionIdName, "anna-booth");
				Assert.Equal("Ch: 01", Panel.Text(lab.View, Channel));
				Assert.Equal("Anna (French), Carl (Spanish)", Panel.Text(lab.View, Interpreters));

				lab.Stm.Remove(lab.ClassRoom, lab.Anna);
				Assert.Equal("Ch: 01", Panel.Text(lab.View, Channel));
				Assert.Equal("Carl (Spanish)", Panel.Text(lab.View, Interpreters));
				lab.Stm.Remove(lab.ClassRoom, carl);
				Assert.Equal("Ch: 00", Panel.Text(lab.View, Channel));
				Assert.Equal(TextIds.NoneControlToolTip, Panel.Text(lab.View, Interpreters));
				Assert.DoesNotContain("ellen -> anna-booth", audio.Keys);
			}
		}
		#endregion

		#region Channels and presets
		/// <summary>
		/// Listening to an interpretation mutes the class speaker on the "ellen -&gt; class" route,
		/// and returning to channel 0 unmutes it. The layout check compares the two labels' edges.
		/// </summary>
		[Fact]
		public void ChannelButtonsMoveBetweenInterpretersAndRouteTheAudio()
		{
			Lab lab = Panel.Enabled(Role.Delegate);
			using (lab.Form)
			{
				Dictionary<string, PropertyBag> audio = lab.Stm.AudioOperationsInterface.Table;
				Panel.Press(lab.View, Prev);
				Assert.Equal("Ch: 01", Panel.Text(lab.View, Channel));
				Assert.Equal("Anna (French)", Panel.Text(lab.View, Interpreters));
				// The channel is not hidden under the interpreters.
				Assert.True(Panel.Get<Control>(lab.View, Channel).Right <= Panel.Get<Control>(lab.View, Interpreters).Left);
				Assert.Contains("ellen -> anna-booth", audio.Keys);
				Assert.Equal(true, audio["ellen -> class"]["SpeakerMute"]);

				Panel.Press(lab.View, Next);
				Assert.Equal("Ch: 00", Panel.Text(lab.View, Channel));
				Assert.DoesNotContain("ellen -> anna-booth", audio.Keys);
				Assert.Equal(false, audio["ellen -> class"]["SpeakerMute"]);

				// Anna moves to channel 4 while I listen to her: leaving her old channel ends her audio.
				Panel.Press(lab.View, Prev);
				// Anna's move happens while the route to her booth is open; the next channel
				// change must still end that route.
				lab.SetState(lab.Anna, TextIds.StatePresetIdName, 4);
				Panel.Press(lab.View, Next);
				Assert.DoesNotContain("ellen -> anna-booth", audio.Keys);
			}
		}

		/// <summary>
		/// Ellen interprets on channel 3. Carl shares it, Dan has no session and Frank is not in
		/// the room. From channel 0, Next prints nothing because it is already at the end. Three
		/// Prev presses give 1, 2 and then stay on 2, because 3 is Ellen's own channel and 4 and 5
		/// have no known session.
		/// </summary>
		[Fact]
		public void ChannelButtonsSkipInvalidInterpretersAndMyOwnChannelAndStopAtTheEnds()
		{
			Lab lab = Panel.Enabled(Role.Interpreter);
			using (lab.Form)
			{
				User carl = new User("carl");
				User dan = new User("dan");
				lab.Stm.Add(lab.ClassRoom, carl);
				lab.Stm.Add(lab.ClassRoom, dan);
				lab.SetState(carl, TextIds.StateRoleName, Role.Interpreter, TextIds.StatePresetIdName, 3,
					TextIds.StateInterpreterSessionIdName, "ellen-booth");
				lab.SetState(dan, TextIds.StateRoleName, Role.Interpreter, TextIds.StatePresetIdName, 4);
				// Frank's states come before he shows in the class room: his session is not known yet.
				lab.SetState(new User("frank"), TextIds.StateRoleName, Role.Interpreter, TextIds.StatePresetIdName, 5);

				Assert.Equal(string.Empty, Panel.Printed(() => Panel.Press(lab.View, Next)));
				Panel.Press(lab.View, Prev);
				Panel.Press(lab.View, Prev);
				Panel.Press(lab.View, Prev);
				Assert.Equal("Ch: 02", Panel.Text(lab.View, Channel));
				Panel.Press(lab.View, Next);
				Assert.Equal("Ch: 01", Panel.Text(lab.View, Channel));
			}
		}

		/// <summary>
		/// Prev reaches channel 1 and a 1200 ms hold stores it. Prev moves to 2, a click on preset
		/// 1 recalls 1, and preset 0 returns to the original.
		/// </summary>
		[Fact]
		public void HeldPresetStoresTheChannelAndAClickRecallsIt()
		{
			Lab lab = Panel.Enabled(Role.Delegate);
			using (lab.Form)
			{
				Panel.Press(lab.View, Prev);
				Panel.Press(lab.View, "buttonPreset1", 1200);
				Assert.Equal("Channel 01", Panel.Tooltip(lab.View, "buttonPreset1"));

				Panel.Press(lab.View, Prev);
				Panel.Press(lab.View, "buttonPreset1");
				Assert.Equal("Ch: 01", Panel.Text(lab.View, Channel));
				Panel.Press(lab.View, "buttonPreset0");
				Assert.Equal("Ch: 00", Panel.Text(lab.View, Channel));
			}
		}

		/// <summary>
		/// 300 ms plus a 1000 ms wait after release stores nothing, so storing depends on the
		/// button staying down rather than on elapsed time. The click recalled the original, so
		/// pressing another empty preset on channel 0 must make no audio call.
		/// </summary>
		[Fact]
		public void ShortPressStoresNothingAndAPresetOnTheCurrentChannelDoesNothing()
		{
			Lab lab = Panel.Enabled(Role.Delegate);
			using (lab.Form)
			{
				Panel.Press(lab.View, Prev);
				Panel.Press(lab.View, "buttonPreset2", 300);
				Panel.Wait(1000);
				Assert.Equal(TextIds.DefaultControlToolTip, Panel.Tooltip(lab.View, "buttonPreset2"));

				// The empty preset recalled the original, which every empty preset holds.
				Assert.Equal("Ch: 00", Panel.Text(lab.View, Channel));
				Assert.Equal(string.Empty, Panel.Printed(() => Panel.Press(lab.View, "buttonPreset3")));
			}
		}
		#endregion

		#region Name, listening, relay, caption request
		[Fact]
		public void TypingPublishesMyNameAndLanguage()
		{
			Lab lab = Panel.Enabled(Role.Interpreter);
			using (lab.Form)
			{
				// Setting Text raises the change at once, so the states are read without pumping.
				Panel.Get<Control>(lab.View, "textBoxDelegateName_").Text = "Ellie";
				Panel.Get<Control>(lab.View, "textBoxDelegateLanguage_").Text = "Italian";
				Assert.Equal("Ellie", lab.Me.StateListInterface.GetProperty(TextIds.StateName));
				Assert.Equal("Italian", lab.Me.StateListInterface.GetProperty(TextIds.StateLanguageName));
			}
		}

		/// <summary>
		/// The first press unmutes Ellen's microphone under the class session and turns on the
		/// player's monitoring; the second reverses both.
		/// </summary>
		[Fact]
		public void DelegateToggleSwitchesBetweenInterpretationAndOriginal()
		{
			Lab lab = Panel.Enabled(Role.Delegate);
			using (lab.Form)
			{
				Dictionary<string, PropertyBag> audio = lab.Stm.AudioOperationsInterface.Table;
				Panel.Press(lab.View, Toggle);
				Assert.Equal(false, audio["class / ellen"]["MicMute"]);
				Assert.True(Panel.Visible(lab.View, "pictureBoxTranslationOff_"));
				Assert.True(lab.Stm.PlayerOperationsInterface.Monitoring);

				Panel.Press(lab.View, Toggle);
				Assert.Equal(true, audio["class / ellen"]["MicMute"]);
				Assert.True(Panel.Visible(lab.View, "pictureBoxTranslationOn_"));
				Assert.False(lab.Stm.PlayerOperationsInterface.Monitoring);

				lab.SetState(lab.Me, TextIds.StateCaptionOrInterpretationStartedName, false);
				// Panel.Get does not pump, unlike Text and Visible, so messages are pumped before
				// the toggle state is read.
				Panel.Pump();
				Assert.Equal(ToggleButton.ToggleState.RightDown, Panel.Get<ToggleButton>(lab.View, Toggle).State);
				Assert.True(lab.Stm.PlayerOperationsInterface.Monitoring);
			}
		}

		/// <summary>
		/// Ellen's audio to Dave starts muted, and toggling to the original unmutes it.
		/// </summary>
		[Fact]
		public void InterpreterToggleMuteAndBoothPartnerRedirectMyDelegates()
		{
			Lab lab = Panel.Enabled(Role.Interpreter);
			using (lab.Form)
			{
				Dictionary<string, PropertyBag> audio = lab.Stm.AudioOperationsInterface.Table;
				Assert.Equal(true, audio["ellen -> dave"]["MicMute"]);
				Panel.Press(lab.View, Toggle);
				Assert.Equal(false, audio["ellen -> dave"]["MicMute"]);
				Assert.Equal(true, lab.Me.StateListInterface.GetProperty(TextIds.StateOriginalListeningName));

				// Mute acts on press and release, not on click: down mutes and up unmutes.
				Panel.Mouse(lab.View, "buttonMute_", "OnMouseDown");
				Assert.Equal(true, audio["ellen -> dave"]["MicMute"]);
				Panel.Mouse(lab.View, "buttonMute_", "OnMouseUp");
				Assert.Equal(false, audio["ellen -> dave"]["MicMute"]);

				User carl = new User("carl");
				lab.Stm.Add(lab.ClassRoom, carl);
				// A booth partner on preset 3 announcing the original moves Ellen back. Her toggle
				// returns to LeftUp, Dave is muted again and she publishes false, so both are not
				// on the original at once.
				lab.SetState(carl, TextIds.StatePresetIdName, 3, TextIds.StateOriginalListeningName, true);
				Assert.Equal(ToggleButton.ToggleState.LeftUp, Panel.Get<ToggleButton>(lab.View, Toggle).State);
				Assert.Equal(true, audio["ellen -> dave"]["MicMute"]);
				Assert.Equal(false, lab.Me.StateListInterface.GetProperty(TextIds.StateOriginalListeningName));
			}
		}

		[Fact]
		public void CaptionRequestTakesMyDelegatesBackUntilCleared()
		{
			// A caption request overrides the interpretation until it is cleared, and the toggle
			// stays disabled meanwhile.
			Lab lab = Panel.Enabled(Role.Interpreter);
			using (lab.Form)
			{
				Dictionary<string, PropertyBag> audio = lab.Stm.AudioOperationsInterface.Table;
				lab.SetState(lab.Me, TextIds.StateRequestingCaptionName, true);
				Assert.Equal(false, audio["ellen -> dave"]["MicMute"]);
				Assert.True(lab.Stm.PlayerOperationsInterface.Monitoring);
				Assert.False(Panel.Get<Control>(lab.View, Toggle).Enabled);

				lab.SetState(lab.Me, TextIds.StateRequestingCaptionName, false);
				Assert.Equal(true, audio["ellen -> dave"]["MicMute"]);
				Assert.False(lab.Stm.PlayerOperationsInterface.Monitoring);
				Assert.True(Panel.Get<Control>(lab.View, Toggle).Enabled);
			}
		}
		#endregion

		#region Localisation and skin
		[Fact]
		public void ResourcesGiveTheTextsAndMissingKeysTheDefaults()
		{
			Lab lab = Panel.Enabled(Role.Delegate);
			using (lab.Form)
			{
				// Only three keys are given; None has no text, so preset 0 keeps its default
				// tooltip.
				lab.View.SetResourceManager(new Texts(new Dictionary<string, string>
				{
					{ TextIds.CaptionDelegate, "Delegierter" },
					{ TextIds.CaptionPresetId, "Kanal" },
					{ TextIds.MoveUp, "Halten zum Speichern" },
				}));
				Assert.Equal("Delegierter", Panel.Text(lab.View, Caption));
				Assert.Equal("Kanal: 00", Panel.Text(lab.View, Channel));
				Assert.Equal("Halten zum Speichern", Panel.Tooltip(lab.View, "buttonPreset2"));
				Assert.Equal(TextIds.NoneControlToolTip, Panel.Tooltip(lab.View, "buttonPreset0"));
			}
		}

		[Fact]
		public void SkinImagesSizeTheButtonAndThePanelAndShowPlacesIt()
		{
			using (STSView view = new STSView())
			{
				Image image = new Bitmap(30, 12);
				// The same 30 by 12 image fills all four states, and the button takes its size.
				view.SetControlImage(ControlType.ButtonMute, image, image, image, image);
				Assert.Equal(new Size(30, 12), Panel.Get<Control>(view, "buttonMute_").Size);

				// The panel takes the background image's size, and Show places it at the given
				// point.
				view.SetBackgroundImage(new Bitmap(400, 250));
				Assert.Equal(new Size(400, 250), view.Size);
				view.Show(new Point(5, 7));
				Assert.Equal(new Point(5, 7), view.Location);
			}
		}
		#endregion

		/// <summary>
		/// Resources holding only the texts given.
		/// </summary>
		private sealed class Texts : ResourceManager
		{
			/// <summary>
			/// These are the only texts this resource manager knows.
			/// </summary>
			private readonly Dictionary<string, string> texts_;

			public Texts(Dictionary<string, string> texts)
			{
				this.texts_ = texts;
			}

			/// <summary>
			/// Only this overload is overridden. An absent name gives null, the case that should
			/// make the panel fall back to the TextIds defaults.
			/// </summary>
			public override string GetString(string name, CultureInfo culture)
			{
				string text;
				return this.texts_.TryGetValue(name, out text) ? text : null;
			}
		}
	}
}
