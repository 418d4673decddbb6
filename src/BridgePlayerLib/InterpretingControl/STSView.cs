/*
 * Provides a WinForms panel through which a local user, acting as delegate, interpreter or
 * observer, chooses which interpreter's audio to follow and switches between original and
 * redirected audio. SetSTMInterface subscribes to the state manager's class room, session and
 * per-user property events. The handlers keep the interpreters_ list of ParticipantEntry records
 * and private fields such as myRole_, sessionInfo_ and currPresetId_ up to date, then call
 * PresetUpdate to tear down and rebuild audio routing and UpdateUi to refresh the controls.
 * SetCommand drives the Enabled, Disabled and Paused states through SetUiElements, which raises
 * OnActivityStateChanged on a change. Control updates are marshalled to the UI thread with Invoke
 * or BeginInvoke, and most methods swallow exceptions, so a failed call can leave state partly
 * updated without any report.
 */
namespace InterpretingControl
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Resources;
	using STM;
	using STM.Enums;
	using STM.Objects;
	using STM.Events;
	using NCommon;
	using ButtonControl;
	using ButtonToggleControl;
	using CMCCommon;

	public class STSView : UserControl
	{
		#region Private Types
		/// <summary>
		/// Record kept in interpreters_ for each remote user. Slot holds that user's preset id,
		/// where 0 means no preset. SessionId holds the interpreter session id read from the user's
		/// state. The fields are public and handlers change them in place, so a reference returned
		/// by FindInterpreter always reflects later updates.
		/// </summary>
		private sealed class ParticipantEntry
		{
			public STM.Objects.IUser User;
			public Role Role;
			public int Slot;
			public string Language;
			public string SessionId;

			/// <summary>
			/// Leaves Language null and Slot at 0; FindInterpreters treats a 0 slot as not on any
			/// preset.
			/// </summary>
			public ParticipantEntry()
			{
				User = null;
				Role = Role.None;
				Slot = 0;
				SessionId = null;
			}

            /// <summary>
            /// SessionId is not set here and stays null until the caller assigns it.
            /// IsValidInterpreter rejects an entry while SessionId is null.
            /// </summary>
            public ParticipantEntry(
				STM.Objects.IUser user, 
				Role role, 
				int slot, 
				string language) 
				{
					this.User = user;
					this.Role = role;
					this.Slot = slot;
					this.Language = language;
				}
		}

		/// <summary>
		/// Passed to PresetUpdate. Every action first tears down the current routing. Stop then
		/// only tears down, and for an interpreter also ends audio on its own session. NoChange
		/// rebuilds the routing. Start rebuilds it and, for an interpreter, also starts its own
		/// session audio and connects redirected delegates.
		/// </summary>
		private enum ActivityAction
		{
			Start,
			Stop,
			NoChange
		}
		#endregion

		#region Public Types
		public delegate void ActivityStateChangedHandler(MainState state);
		#endregion

		/// <summary>
		/// Fields are set before InitializeComponent and before SetUiElements runs, because
		/// DisableUi reads preset_, timer_ and the lists. stm_ stays null until SetSTMInterface, so
		/// audio and state calls made during construction return early.
		/// </summary>
		public STSView()
        {
            this.stm_ = null;
            this.resman_ = null;
            this.classRoom_ = null;
            this.myRole_ = Role.None;
            this.myPresetId_ = 0;
            this.redirectedBack_ = false;
            this.monitored_ = false;
            this.monitorState_ = false;
            this.delegateListenOriginal_ = false;
            this.timer_ = new Timer();
            this.timer_.Tick += new EventHandler(this.timer_Tick);
            // One-second interval for press-and-hold. If a preset button is still down when the
            // timer fires, timer_Tick stores the current preset into it.
            this.timer_.Interval = 1000; //every second

            this.presetHeld_ = false;
            this.mySession_ = null;
            this.delegateSessionId_ = string.Empty;
            // One entry per preset button, indexed 0 to 3 to match buttonPreset0 to buttonPreset3.
            // Each entry holds the preset id that a click on that button jumps to.
            this.preset_ = new int[4];
            for ( int i = 0; i < 4; i++)
            {
                this.preset_[i] = 0;
            }
            this.interpreters_ = new List<ParticipantEntry>();
            this.delegates_ = new List<STM.Objects.IUser>();

            InitializeComponent();
            this.buttonPreset3.Tooltip 
                = this.GetString(TextIds.MoveUp, TextIds.DefaultControlToolTip);
            this.buttonPreset2.Tooltip 
                = this.GetString(TextIds.MoveUp, TextIds.DefaultControlToolTip);
            this.buttonPreset1.Tooltip 
                = this.GetString(TextIds.MoveUp, TextIds.DefaultControlToolTip);
            this.buttonPreset0.Tooltip 
                = this.GetString(TextIds.None, TextIds.NoneControlToolTip);
			// Runs DisableUi before any state manager is attached. This resets the presets, the
			// toggle and redirectedBack_, while StopPresetConnection and RemoveStmProperty return
			// at their stm_ null checks.
			this.SetUiElements(MainState.Disabled);

			// Each image must exist as an embedded resource whose name ends with the given id.
			// Otherwise GetStream returns null, the Bitmap constructor throws, and because nothing
			// in the constructor catches it, construction fails.
			SetControlImage(
				ControlType.ButtonInterpreterPrev,
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterPrevNormal)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterPrevHover)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterPrevClick)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterPrevUnclickable)));

			SetControlImage(
				ControlType.ButtonInterpreterNext,
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterNextNormal)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterNextHover)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterNextClick)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonInterpreterNextUnclickable)));

			SetControlImage(
				ControlType.Preset0,
				new Bitmap( 
                    this.GetStream(TextIds.ButtonPresetOriginalNormal)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonPresetOriginalHover)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonPresetOriginalClick)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonPresetOriginalUnclickable)));

			// Presets 1 to 3 start with their inactive image set and the default tooltip.
			// SetPresetImage catches its own exceptions, so a missing preset image does not stop
			// construction.
			SetPresetImage(this.buttonPreset1, false, 1, null);
			SetPresetImage(this.buttonPreset2, false, 2, null);
			SetPresetImage(this.buttonPreset3, false, 3, null);

			SetControlImage(
				ControlType.ButtonRecord,
				new Bitmap( 
                    this.GetStream(TextIds.ButtonRecordNormal)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonRecordHover)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonRecordClick)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonRecordUnclickable)));

			SetControlImage(
				ControlType.ButtonMute,
				new Bitmap( 
                    this.GetStream(TextIds.ButtonMuteNormal)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonMuteHover)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonMuteClick)),
				new Bitmap( 
                    this.GetStream(TextIds.ButtonMuteUnclickable)));
		}

		#region Public Interface
		/// <summary>
		/// Activity state changed event.
		/// Use OnActivityStateChanged to hook and unhook on this event.
		/// </summary>
		public event ActivityStateChangedHandler OnActivityStateChanged;

		/// <summary>
		/// The finalizer does no cleanup. The public Dispose suppresses it after disposing.
		/// </summary>
		~STSView()
		{
		}

		/// <summary>
		/// Passes true so that UpdateResource always defers the tooltip refresh through
		/// BeginInvoke. It only does so once the window handle exists; before that, the tooltips
		/// set in the constructor remain.
		/// </summary>
		public void SetResourceManager(ResourceManager resman)
		{
			resman_ = resman;
			this.UpdateResource(true);
		}

		/// <summary>
		/// Falls back to defaultText when no resource manager is set or when the manager has no
		/// string for id. The result is therefore never null as long as defaultText is not null.
		/// </summary>
		private string GetString(string id, string defaultText)
		{
			if ( resman_ == null )
			{
				return defaultText;
			}

			string text = resman_.GetString( id );
			if ( text != null )
			{
				return text;
			}
			return defaultText;
		}

		/// <summary>
		/// Runs the protected Dispose(true), which disposes the designer components and then the
		/// base control. It then suppresses the empty finalizer.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Builds each image name from a prefix, the preset number and an extension, so presetId 2
		/// loads prefix + "2" + extension for each of the four states. When inactive, the
		/// unclickable image is also used as the normal image, so the button looks unavailable. Any
		/// failure, such as a missing resource, is swallowed, and the button keeps its earlier
		/// images and tooltip.
		/// </summary>
		private void SetPresetImage(
			ButtonControl.Button button,
			bool active,
			int presetId,
			IList<ParticipantEntry> entries)
		{
			try
			{
				if ( button == null )
				{
					return;
				}

				if ( active )
				{
					SetButtonImages(
						new Bitmap( this.GetStream( TextIds.ButtonPresetNormalPrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						new Bitmap( this.GetStream( TextIds.ButtonPresetHoverPrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						new Bitmap( this.GetStream( TextIds.ButtonPresetClickPrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						new Bitmap( this.GetStream( TextIds.ButtonPresetUnclickablePrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						button, null);

					// The tooltip describes the stored preset through the first entry's Slot.
					// Since every entry returned by FindInterpreters for one preset shares that
					// slot, the first entry is enough. For example, entries on slot 5 format the
					// assigned text with 5.
					if ( entries == null || entries.Count == 0 )
					{
						button.Tooltip = this.GetString(TextIds.PresetEmpty, TextIds.NoneControlToolTip);
					}
					else
					{
						button.Tooltip = string.Format(
							this.GetString(TextIds.PresetAssigned, TextIds.PresetAssignedText),
							entries[0].Slot);
					}
				}
				else
				{
					SetButtonImages(
						new Bitmap( this.GetStream( TextIds.ButtonPresetUnclickablePrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						new Bitmap( this.GetStream( TextIds.ButtonPresetHoverPrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						new Bitmap( this.GetStream( TextIds.ButtonPresetClickPrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						new Bitmap( this.GetStream( TextIds.ButtonPresetUnclickablePrefix + presetId.ToString() + TextIds.ButtonPresetImageExtension ) ),
						button, null);

					button.Tooltip = this.GetString(TextIds.MoveUp, TextIds.DefaultControlToolTip);
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Passing a manager while one is hooked first calls this method with null to unhook the
		/// old one, and that call sets stm_ to null. Passing null unhooks the current manager and
		/// clears stm_. The class room search and the hooks run in order, so an exception part way
		/// leaves some handlers attached and stm_ unchanged.
		/// </summary>
		public void SetSTMInterface( IStateManager istm )
		{
			try
			{
				// Passing the same manager again still goes through an unhook and then a rehook,
				// because the recursive call clears stm_ first.
				if ( ( stm_ != null ) && ( istm != null ) )
				{
					SetSTMInterface(null); //Unhook
				}

                if (istm != null)
                { //Hook
					IUser myUserInterface = null;
					istm.WhoAmI( ref myUserInterface );

					// Find my class room, ignoring the local audio loopback class room.
					this.classRoom_ = null;
					// Picks the first class room, in list order, whose lower-cased name does not
					// contain the loopback identifier and whose user list contains the local user.
					// If none matches, classRoom_ stays null and every user lookup returns its
					// empty default.
					for ( int i = 0; i < istm.ClassRoomListInterface.Count; i++ )
					{
						IClassRoom classRoom = 
							istm.ClassRoomListInterface.GetClassRoomInterface( i );
						if ( ! classRoom.Name.ToLowerInvariant( ).Contains( 
								TextIds.LocalAudioLoopbackClassRoomIdentifier ) 
							&& classRoom.UserListInterface != null 
							&& classRoom.UserListInterface.Contains( myUserInterface ))
						{
							this.classRoom_ = istm.ClassRoomListInterface.GetClassRoomInterface( i );
							break;
						}
					}

                    if (stm_ == istm) return; //Hooked before
					istm.Events.eventClassRoomSessionChanged += new STMClassRoomSessionChanged(this.istm_eventClassRoomSessionChanged);
					istm.Events.eventSessionUserChanged += new STMSessionUserChanged(this.istm_eventSessionUserChanged);
					istm.Events.eventClassRoomChanged += new STMClassRoomChanged(this.istm_eventClassRoomChanged);
					istm.Events.eventClassRoomUserChanged += new STMClassRoomUserChanged(this.istm_eventClassRoomUserChanged);
					istm.Events.HookProperty( TextIds.StatePresetIdName,new STMUserPropertyChanged( this.IstmStatePresetIdChanged) );
					istm.Events.HookProperty( TextIds.StateRoleName,new STMUserPropertyChanged( this.IstmStateRoleChanged) );
					istm.Events.HookProperty( TextIds.StateSessionIdName,new STMUserPropertyChanged( this.IstmStateSessionIdChanged) );
					istm.Events.HookProperty( TextIds.StateLanguageName,new STMUserPropertyChanged( this.IstmStateLanguageChanged) );
					istm.Events.HookProperty( TextIds.StateInterpreterSessionIdName,new STMUserPropertyChanged( this.IstmStateInterpreterSessionIdChanged) );
					istm.Events.HookProperty( TextIds.StateRequestingCaptionName,new STMUserPropertyChanged( this.IstmStateRequestingCaptionChanged) );
					istm.Events.HookProperty( TextIds.StateOriginalListeningName,new STMUserPropertyChanged( this.IstmStateOriginalListeningChanged) );
					istm.Events.HookProperty( TextIds.StateCaptionOrInterpretationStartedName,new STMUserPropertyChanged( this.IstmStateCaptionOrInterpretationStartedChanged) );
					istm.Events.HookProperty( TextIds.StateName,new STMUserPropertyChanged( this.IstmStateNameChanged) );
					istm.Events.HookProperty( TextIds.StateDelegatesIfRedirectedDuringSessionName,new STMUserPropertyChanged( this.IstmStateDelegatesIfRedirectedDuringSessionChanged) );
				}
                else if ( stm_ != null )
				{
					// Each handler is removed with a new delegate built from the same method and
					// target. C# event removal matches delegates by target and method, so the
					// handler added at hook time is the one removed.
					stm_.Events.eventClassRoomSessionChanged -= new STMClassRoomSessionChanged(this.istm_eventClassRoomSessionChanged);
					stm_.Events.eventSessionUserChanged -= new STMSessionUserChanged(this.istm_eventSessionUserChanged);
					stm_.Events.eventClassRoomChanged -= new STMClassRoomChanged(this.istm_eventClassRoomChanged);
					stm_.Events.eventClassRoomUserChanged -= new STMClassRoomUserChanged(this.istm_eventClassRoomUserChanged);
					stm_.Events.UnhookProperty( TextIds.StatePresetIdName,new STMUserPropertyChanged( this.IstmStatePresetIdChanged) );
					stm_.Events.UnhookProperty( TextIds.StateRoleName,new STMUserPropertyChanged( this.IstmStateRoleChanged) );
					stm_.Events.UnhookProperty( TextIds.StateSessionIdName,new STMUserPropertyChanged( this.IstmStateSessionIdChanged) );
					stm_.Events.UnhookProperty( TextIds.StateLanguageName,new STMUserPropertyChanged( this.IstmStateLanguageChanged) );
					stm_.Events.UnhookProperty( TextIds.StateInterpreterSessionIdName,new STMUserPropertyChanged( this.IstmStateInterpreterSessionIdChanged) );
					stm_.Events.UnhookProperty( TextIds.StateRequestingCaptionName,new STMUserPropertyChanged( this.IstmStateRequestingCaptionChanged) );
					stm_.Events.UnhookProperty( TextIds.StateOriginalListeningName,new STMUserPropertyChanged( this.IstmStateOriginalListeningChanged) );
					stm_.Events.UnhookProperty( TextIds.StateCaptionOrInterpretationStartedName,new STMUserPropertyChanged( this.IstmStateCaptionOrInterpretationStartedChanged) );
					stm_.Events.UnhookProperty( TextIds.StateName,new STMUserPropertyChanged( this.IstmStateNameChanged) ); 
					stm_.Events.UnhookProperty( TextIds.StateDelegatesIfRedirectedDuringSessionName,new STMUserPropertyChanged( this.IstmStateDelegatesIfRedirectedDuringSessionChanged) );
				}

                stm_ = istm;
            }
            catch ( Exception )
            {
            }
		}

		/// <summary>
		/// For another user, any operation other than Add drops their interpreter entry. If that
		/// user held the current preset and no other entry shares the preset, routing falls back to
		/// no preset. For the local user, an Add in a non-loopback room that lists the user makes
		/// that room classRoom_. A null user makes Equals throw, and the exception is swallowed.
		/// </summary>
		private void istm_eventClassRoomUserChanged(
			IClassRoom classRoom,
			IUser user,
			StateOperation op)
		{
            //Remove the user from my interpretation list
			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI( ref myUserInterface );

				if ( ! user.Equals(myUserInterface))
				{
					if ( op != StateOperation.Add)
					{
						ParticipantEntry userData = FindInterpreter(interpreters_, user);
						if ( null != userData )
						{
							// The slot is read before it is cleared, because the comparison with
							// currPresetId_ below needs the old value.
							int presetId = userData.Slot;
							userData.Slot = 0;
							interpreters_.Remove( userData );

                            //If the current preset has no interpreter left, shut it down
							if ( currPresetId_ == presetId
								&& null == this.FindInterpreters( interpreters_, currPresetId_ ) )
							{
								this.PresetUpdate( null );
							}
							this.UpdateUi();
						}
					}
					return;
				}

				//here, that's my user id in the class room
				if ( op == StateOperation.Add 
					&& ! classRoom.Name.ToLowerInvariant( ).Contains( TextIds.LocalAudioLoopbackClassRoomIdentifier ) 
					&& classRoom.UserListInterface != null 
					&& classRoom.UserListInterface.Contains( myUserInterface )
				)
				{
					this.classRoom_ = classRoom;
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Class room changes need no handling here; the handler only keeps the subscription valid.
		/// </summary>
		private void istm_eventClassRoomChanged(
			IClassRoom classRoom,
			StateOperation op)
		{
			return;
		}

		private ISession SearchMySessionInfo()
		{
			return this.SearchSessionInfo( this.sessionId_ );
		}

		/// <summary>
		/// Scans classRoom_'s sessions in order and returns the first one whose id equals
		/// sessionId, or null. classRoom_ must be set; otherwise the loop throws
		/// NullReferenceException, which callers either catch or, for SearchMySessionInfo called
		/// from a handler, swallow.
		/// </summary>
		private ISession SearchSessionInfo( string sessionId )
		{
			for ( int i = 0 ; i < this.classRoom_.SessionListInterface.Count ; i++ )
			{
				ISession session = this.classRoom_.SessionListInterface.GetSessionInterface( i );
				if ( session.SessionId.Equals( sessionId))
				{
					return session;
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves the session for a preset from the first entry, in interpreters_ order, that has
		/// a non-empty SessionId. When several interpreters share a preset, their order in the list
		/// decides which session is monitored. Returns null when nobody is on the preset.
		/// </summary>
		private ISession GetInterpreterSession( int presetId )
		{
			IList<ParticipantEntry> uds = this.FindInterpreters(interpreters_, presetId);
			if (null == uds)
			{
				return null;
			}

			string sessionId = string.Empty;
			foreach( ParticipantEntry ud in uds)
			{
				if (null != ud.SessionId && string.Empty != ud.SessionId)
				{
					sessionId = ud.SessionId;
					break;
				}
			}
			return this.SearchSessionInfo( sessionId );
		}

		/// <summary>
		/// Only queries the local user and changes no state of this control. Session membership
		/// changes reach it through the other handlers.
		/// </summary>
		private void istm_eventSessionUserChanged(
			IClassRoom classRoom,
			ISession session,
			IUser user,
			StateOperation op )
		{
			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI( ref myUserInterface );
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Tracks two sessions. mySession_ follows delegateSessionId_: it is set on Add and cleared
		/// on any operation other than Add or Refresh. sessionInfo_ follows sessionId_ and is only
		/// set, on Add. IstmStateInterpreterSessionIdChanged also calls this method directly with
		/// Add, to bind a session that already existed before its id became known.
		/// </summary>
		private void istm_eventClassRoomSessionChanged(
			IClassRoom classRoom,
			ISession session,
			StateOperation op)
		{
			try
			{
				if ( this.delegateSessionId_ != null 
					&& session.SessionId.Equals( this.delegateSessionId_ ) )
				{
					if (op == StateOperation.Add)
					{
						this.mySession_ = session;
					}
					else if ( op != StateOperation.Refresh )
					{
						this.mySession_ = null;
					}
				}

				// Returns before the sessionInfo_ check while the local session id is unknown. A
				// session that arrives before the id is found later by SearchMySessionInfo
				// instead.
				if ( this.sessionId_ == null || sessionId_ == string.Empty )
				{
					return;
				}

                if (session.SessionId.Equals(this.sessionId_) && op == StateOperation.Add)
                {
                    this.sessionInfo_ = session;
                }
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Returns the first entry, in list order, that passes IsValidInterpreter, or null for a
		/// null list or when none qualifies.
		/// </summary>
		private ParticipantEntry FindValidInterpreter( IList<ParticipantEntry> uds )
		{
			if ( uds == null )
			{
				return null;
			}

			foreach ( ParticipantEntry ud in uds )
			{
				if ( IsValidInterpreter( ud ) )
				{
					return ud;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null instead of an empty list when no entry matches, and callers test for null.
		/// For example, slots [2, 5, 2] with presetId 2 yield the first and third entries in their
		/// original order.
		/// </summary>
		private IList<ParticipantEntry> FindInterpreters( IList<ParticipantEntry> uds, int presetId )
		{
			if ( uds == null )
			{
				return null;
			}

			IList<ParticipantEntry> newUds = new List<ParticipantEntry>();
			for ( int i = 0; i < uds.Count; i++ )
			{
				if ( uds[i].Slot == presetId )
				{
					newUds.Add( uds[ i ] );
				}
			}

			if ( newUds.Count == 0 )
			{
				return null;
			}

			return newUds;
		}

		/// <summary>
		/// Matches with IUser.Equals and returns the first matching entry or null. An entry with a
		/// null User would throw here; every entry added by UpdateInterpreter comes from a
		/// handler's user argument.
		/// </summary>
		private ParticipantEntry FindInterpreter( IList<ParticipantEntry> uds, IUser user )
		{
			if ( uds == null )
			{
				return null;
			}

			foreach ( ParticipantEntry ud in uds )
			{
				if ( ud.User.Equals( user ) )
				{
					return ud;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the position of the user's first entry, or -1 when absent. Unlike the other
		/// finders it has no null check, so uds must not be null.
		/// </summary>
		private int FindInterpreterIndex( IList<ParticipantEntry> uds, IUser user )
		{
			for ( int i = 0; i < uds.Count; i++ )
			{
				if ( uds[ i ].User.Equals( user ) )
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// For the local user, Add stores the new preset id and, when enabled, queues a deferred UI
		/// refresh. Any other operation resets it to 0 without a refresh. For other users, Add
		/// keeps any known role and passes the new slot. A removal passes slot 0, but
		/// UpdateInterpreter only overwrites Slot with non-zero values, so an existing entry keeps
		/// its previous slot. With no existing entry, the new entry starts with role None until a
		/// role arrives.
		/// </summary>
		private void IstmStatePresetIdChanged( 
			IClassRoom classRoom,
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
            //Manage presetId and role
            try
            {
                IUser myUserInterface = null;
                this.stm_.WhoAmI(ref myUserInterface);
                if (user.Equals(myUserInterface))
                { //That's me
                    if (op == StateOperation.Add)
                    {
                        this.myPresetId_ = (int)stateList.Value;
                        if (MainState.Enabled == this.ActivityState)
                        {
                            this.UpdateUi(true);
                        }
                    }
                    else
                    {
                        this.myPresetId_ = 0;
                    }
                    return;
                }

                ParticipantEntry userData = FindInterpreter(interpreters_, user);
                Role role = Role.None;
                int presetId = 0;
                if (op == StateOperation.Add)
                {
                    if (userData != null)
                    {
                        role = userData.Role; //Keep the role the same
                    }
                    presetId = (int)stateList.Value;
                }
                else
                {//Logging-off
                    presetId = 0;
                }
                UpdateInterpreter(user, presetId, role);
            }
            catch (Exception)
            {
            }
		}

		/// <summary>
		/// For the local user, current routing is first stopped for the current preset. With a
		/// valid interpreter this sets currPresetId_ to its slot without reconnecting; otherwise it
		/// sets currPresetId_ to 0. Then the role is updated, and a non-delegate with a known
		/// session rebuilds routing with no preset. For other users, Add keeps the known slot and a
		/// removal passes 0. The role is always taken from stateList.Value, even on removal.
		/// </summary>
		private void IstmStateRoleChanged(
			IClassRoom classRoom,
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
            //Manage presetId and role
            try
            {
                IUser myUserInterface = null;
                stm_.WhoAmI(ref myUserInterface);
                if (user.Equals(myUserInterface))
                { //That's me
                    this.PresetUpdate(
                        this.FindValidInterpreter(this.FindInterpreters(interpreters_, currPresetId_)),
                        ActivityAction.Stop);

                    if (op == StateOperation.Add)
                    {
                        this.myRole_ = (Role)stateList.Value;
                    }
                    else
                    {
                        this.myRole_ = Role.None;
                    }

                    // Only non-delegates rebuild here. A delegate's mic and speaker were muted by
                    // the Stop above and stay muted until another PresetUpdate call without Stop.
                    if (this.sessionInfo_ != null && this.myRole_ != Role.Delegate)
                    {
                        this.PresetUpdate(null);
                    }
                    UpdateUi();
                    return;
                }

                ParticipantEntry userData = FindInterpreter(interpreters_, user);
                int presetId = 0;
                if (op == StateOperation.Add)
                {
                    if (userData != null)
                    {
                        presetId = userData.Slot;  //Keep the preset id the same
                    }
                }
                else
                {
                    presetId = 0;
                }
                UpdateInterpreter(user, presetId, (Role)stateList.Value);
            }
            catch (Exception)
            {
            }
		}

		/// <summary>
		/// Merges an update into interpreters_. A new user gets an entry with language and session
		/// id read from the room's state. For an existing entry, only a non-zero slot, a role other
		/// than None and a missing session id are written. An interpreter with a slot on the
		/// current preset that is valid triggers PresetUpdate, so routing follows when, for
		/// example, its session id arrives. For instance, Interpreter on slot 3 with currPresetId_
		/// 3 and a session id reroutes to that interpreter's session.
		/// </summary>
		private void UpdateInterpreter( IUser user, int presetId, Role role )
		{
			try
			{
				ParticipantEntry userData = FindInterpreter(interpreters_, user);
				if ( userData == null )
				{
					userData = new ParticipantEntry(user, role, presetId, this.GetUserLanguage(user));
					userData.SessionId = this.GetUserSessionId(user);
					interpreters_.Add( userData );
				}
				else
				{
					if ( presetId != 0 )
					{
						userData.Slot = presetId;
					}
					if ( role != Role.None )
					{
						userData.Role = role;
					}
					if ( userData.SessionId == null )
					{
						userData.SessionId = this.GetUserSessionId(user);
					}
				}

				if ( userData.Slot != 0 && userData.Role == Role.Interpreter )
				{
					if ( userData.Slot == currPresetId_ && this.IsValidInterpreter( userData ) )
					{
						this.PresetUpdate( userData );
					}
				}
				else if ( userData.Slot == 0 && userData.Role == Role.None )
				{
					// An entry with neither a preset nor a role carries no information and is
					// dropped. Entries with only one of the two are kept so that the other can
					// arrive later.
					interpreters_.Remove( userData );
				}

				this.UpdateUi();
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Tears down routing with no interpreter, which leaves currPresetId_ at 0. For an
		/// interpreter it also ends audio on its own session.
		/// </summary>
		private void StopPresetConnection()
		{
			PresetUpdate( null, ActivityAction.Stop );
		}

		private void PresetUpdate( ParticipantEntry userData )
		{
			PresetUpdate( userData, ActivityAction.NoChange );
		}

		/// <summary>
		/// Central routing step. It always tears down the current connection, then sets
		/// currPresetId_ from the entry, or to 0 when the entry is invalid, and rebuilds unless the
		/// action is Stop. When the control is not Enabled, the action is forced to Stop, so
		/// Disabled and Paused only ever tear down.
		/// </summary>
		private void PresetUpdate( ParticipantEntry userData, ActivityAction state )
		{
			try
			{
                //What do we need to set up/tear down

                if ( stm_ == null )
				{
					return;
				}

				// Marshals the call onto the UI thread synchronously with Invoke and returns. The
				// rest of the method then runs on the UI thread.
				if ( this.InvokeRequired )
				{
					// Call back in the appropriate user-interface thread.
					this.Invoke( new Action<ParticipantEntry, ActivityAction>(this.PresetUpdate), 
						new object[] { userData, state } );
					return;
				}

				if ( this.ActivityState != MainState.Enabled )
				{
					state = ActivityAction.Stop;
				}

				// Teardown depends on what is connected now. With no preset, a delegate mutes mic
				// and speaker on its own session, and any other role ends monitoring of
				// sessionInfo_. With a preset, monitoring of currPresetSession_ ends, and a
				// delegate also mutes both. StopDelegate and cs_SetClientProperty do nothing while
				// the session they need is null.
				IUser myUserInterface = null;
				stm_.WhoAmI(ref myUserInterface);

                //clear out old config

                if ( currPresetId_ == 0 )
                {
                    if ( myRole_ == Role.Delegate )
                    {
                        cs_SetClientProperty(
                            CMCCommonDefs.CMC_AUDIO_MIC_MUTE,
                            true);
                        cs_SetClientProperty(
                            CMCCommonDefs.CMC_AUDIO_SPEAKER_MUTE,
                            true);
                    }
                    else
                    {
                        this.StopDelegate(myUserInterface, sessionInfo_);
                    }
                }
                else
                {
                    StopDelegate(
                        myUserInterface,
                        this.currPresetSession_);

                    if (myRole_ == Role.Delegate)
                    {
                        this.cs_SetClientProperty(
                            CMCCommonDefs.CMC_AUDIO_MIC_MUTE,
                            true);
                        this.cs_SetClientProperty(
                            CMCCommonDefs.CMC_AUDIO_SPEAKER_MUTE,
                            true);
                    }
                }

                //now configure what needs to be done

                if ( ! this.IsValidInterpreter( userData ) )
				{
					// An invalid or null entry means no preset. For example, an interpreter whose
					// SessionId is still null is treated as no preset, and it is reconnected later
					// by UpdateInterpreter once its id arrives.
					currPresetId_ = 0;
					userData = null;
				}
				else
				{
					currPresetId_ = userData.Slot;
				}

                if ( ( state != ActivityAction.Stop ) 
					|| ( state == ActivityAction.Start))
                {
                    // With no preset, a delegate unmutes both mic and speaker on its own session,
                    // while other roles monitor their own session with the mic mute flag false.
                    // With a preset, the interpreter's session is monitored with the mic mute flag
                    // true, and a delegate then unmutes its mic and mutes its speaker.
                    if (userData == null)
                    {
                        if (myRole_ == Role.Delegate)
                        {
                            this.cs_SetClientProperty(
                                CMCCommonDefs.CMC_AUDIO_MIC_MUTE,
                                false);
                            this.cs_SetClientProperty(
                                CMCCommonDefs.CMC_AUDIO_SPEAKER_MUTE,
                                false);
                        }
                        else
                        {
                            this.SetupDelegate(
                                myUserInterface,
                                sessionInfo_,
                                false);
                        }
                    }
                    else
                    {
                        // currPresetSession_ is stored so that the next teardown can end the same
                        // monitoring, even after the interpreter list has changed.
                        this.currPresetSession_ = GetInterpreterSession(currPresetId_);
                        this.SetupDelegate(
                            myUserInterface,
                            this.currPresetSession_,
                            true);

                        if (myRole_ == Role.Delegate)
                        {
                            this.cs_SetClientProperty(
								CMCCommonDefs.CMC_AUDIO_MIC_MUTE, false);
                            this.cs_SetClientProperty(
                                CMCCommonDefs.CMC_AUDIO_SPEAKER_MUTE, true);
                        }
                    }

                    // Only Start, which EnableUi uses, starts an interpreter's own session audio
                    // and then connects redirected delegates with the flag true. Plain preset
                    // changes do not restart it.
                    if ( (state == ActivityAction.Start) 
						&& (myRole_ == Role.Interpreter)
					)
                    {
                        this.StartDelegate(this.mySession_);
                        UpdateRedirectedDelegateList(true);
                    }
                }
                else if ((state == ActivityAction.Stop) 
					&& myRole_ == Role.Interpreter)
                {
                    // Stop ends the interpreter's own session audio. cs_EndAudio does nothing
                    // while mySession_ is still null.
                    this.cs_EndAudio(this.mySession_);
                }

                this.UpdateUi();
            }
            catch ( Exception )
            {
            }
		}

		/// <summary>
		/// For the local user, Add stores the session id and looks the session up. If it is not
		/// listed yet, sessionInfo_ stays null until istm_eventClassRoomSessionChanged sees it
		/// added. A removal clears only sessionId_; sessionInfo_ keeps its last value. Session ids
		/// of other users are ignored here and handled by the interpreter session id property.
		/// </summary>
		private void IstmStateSessionIdChanged(
            IClassRoom classRoom,
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI(ref myUserInterface);

				if ( user.Equals( myUserInterface ) )
				{
					if ( op == StateOperation.Add )
					{
						this.sessionId_ = (string)stateList.Value;
						this.sessionInfo_ = this.SearchMySessionInfo( );
						if (null == sessionInfo_)
						{
							return;
						}
					}
					else
					{
						this.sessionId_ = null;
					}
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Stores a language only for other users who already have an entry. The value is read for
		/// every operation, including removals.
		/// </summary>
		private void IstmStateLanguageChanged(
            IClassRoom classRoom, 
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI(ref myUserInterface);

                if (user.Equals(myUserInterface))
                {
                    return;
                }

                ParticipantEntry ud = this.FindInterpreter(this.interpreters_, user);
                if (ud == null)
                {
                    return;
                }
                ud.Language = (string)stateList.Value;
                this.UpdateUi();
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// For the local user, a new non-null id that differs from delegateSessionId_ replaces it.
		/// If that session already exists, the session-changed handler is replayed with Add so that
		/// mySession_ is bound at once. A removal resets delegateSessionId_ to empty, and
		/// mySession_ keeps its value. For other users, setting or clearing SessionId changes
		/// whether IsValidInterpreter accepts their entry.
		/// </summary>
		private void IstmStateInterpreterSessionIdChanged(
			IClassRoom classRoom,
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI(ref myUserInterface);

				if ( user.Equals( myUserInterface ) )
				{
					if ( op == StateOperation.Add )
					{
						if ( (string)stateList.Value != null 
							&& ! ((string)stateList.Value).Equals( this.delegateSessionId_ ) )
						{
							this.delegateSessionId_ = (string)stateList.Value;
							ISession session = this.SearchSessionInfo( this.delegateSessionId_ );
							if ( session != null )
							{
								this.istm_eventClassRoomSessionChanged(
									this.classRoom_,
									session,
									StateOperation.Add );
							}
						}
					}
					else
					{
						this.delegateSessionId_ = string.Empty;
					}
                }
                else
                {
                    ParticipantEntry ud = this.FindInterpreter(this.interpreters_, user);
                    if (ud == null)
                    {
                        return;
                    }
                    if (op == StateOperation.Add)
                    {
                        ud.SessionId = (string)stateList.Value;
                    }
                    else
                    {
                        ud.SessionId = null;
                    }

                    this.UpdateUi();
                }
		    }
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Runs on the UI thread through a synchronous Invoke. It only acts when the local user is
		/// an interpreter and the sender's preset id, read from room state, equals myPresetId_. The
		/// local user's own update re-enables the toggle that toggleOriginal_EventButton disabled.
		/// A peer's value drives this side's toggle.
		/// </summary>
		private void IstmStateOriginalListeningChanged(
			IClassRoom classRoom, 
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new STMUserPropertyChanged(this.IstmStateOriginalListeningChanged),
					new object[] {classRoom, user, name, stateList, op});
				return;
			}

			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI(ref myUserInterface);

				if ( this.myRole_ != Role.Interpreter 
                    || this.GetInterpreterPresetId(user) != this.myPresetId_ )
				{
					return;
				}

				if ( user.Equals( myUserInterface ) )
				{
					this.toggleCaptionOrInterpretation_.Enabled = true;
				}
                else
                {
                    bool enable = false;
                    if (op == StateOperation.Add)
                    {
                        enable = (bool)stateList.Value;
                    }
                    else
                    {
                        enable = false;
                    }

                    delegateListenOriginal_ = enable;

                    // A peer's value is applied only while enabled and while the toggle is
                    // enabled, so it is ignored while this side's own change is still waiting for
                    // its echo.
                    if (this.ActivityState == MainState.Enabled
                        && this.toggleCaptionOrInterpretation_.Enabled)
                    {
                        // true moves the toggle to LeftUp and false to RightDown. The toggle
                        // handler is then run as if clicked, which publishes this side's state
                        // when redirectedBack_ changes. If the toggle is already in the target
                        // state, only monitoring is re-evaluated. For example, a peer who pressed
                        // left publishes false, and this side moves to RightDown.
                        if (this.delegateListenOriginal_)
                        {
                            if (this.toggleCaptionOrInterpretation_.State
                                != ToggleButton.ToggleState.LeftUp)
                            {
                                this.toggleCaptionOrInterpretation_.State =
                                    ToggleButton.ToggleState.LeftUp;

                                this.toggleOriginal_EventButton(
                                    this.toggleCaptionOrInterpretation_,
                                    new ButtonToggleControl.MyEventArgs(ButtonToggleControl.EventTypeButton.LEFT));
                            }
                            else
                            {
                                MonitorState();
                            }
                        }
                        else
                        {
                            if (this.toggleCaptionOrInterpretation_.State
                                != ToggleButton.ToggleState.RightDown)
                            {
                                this.toggleCaptionOrInterpretation_.State =
                                    ToggleButton.ToggleState.RightDown;

                                this.toggleOriginal_EventButton(
                                    this.toggleCaptionOrInterpretation_,
                                    new ButtonToggleControl.MyEventArgs(ButtonToggleControl.EventTypeButton.RIGHT));
                            }
                            else
                            {
                                MonitorState();
                            }
                        }
                    }
                }
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Applies only to the local user's own property while in the interpreter role. Add takes
		/// the boolean value, and a removal counts as false. While monitoring is requested,
		/// redirected delegates are sent the flag false. Otherwise they get true only when the
		/// toggle is LeftUp and the mute button is in state NONE.
		/// </summary>
		private void IstmStateRequestingCaptionChanged(
			IClassRoom classRoom, 
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI(ref myUserInterface);

				if ( ! user.Equals( myUserInterface ) 
					|| this.myRole_ != Role.Interpreter )
				{
					return;
				}

				bool enableMonitorState = false;
				if ( op == StateOperation.Add )
				{
					enableMonitorState = (bool)stateList.Value;
				}

				this.monitorState_ = enableMonitorState;
				if ( this.monitorState_ )
				{
					this.UpdateRedirectedDelegateList(false);
				}
				else
				{
					this.UpdateRedirectedDelegateList(
                        this.toggleCaptionOrInterpretation_.State == ToggleButton.ToggleState.LeftUp 
                        && this.buttonMute_.State == ButtonControl.EventTypeButton.NONE);
				}

				this.UpdateUi();
				this.MonitorState();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Applies only to the local user's own property while in the delegate role.
		/// redirectedBack_ is the negation of the started flag, and a removal counts as started, so
		/// it clears redirectedBack_ and selects LeftUp.
		/// </summary>
		private void IstmStateCaptionOrInterpretationStartedChanged(
			IClassRoom classRoom, 
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			try
			{
				IUser myUserInterface = null;
				stm_.WhoAmI(ref myUserInterface);

				if ( ! user.Equals( myUserInterface ) 
					|| this.myRole_ != Role.Delegate )
				{
					return;
				}
				
				bool interpretorStarted = false;
				if( op == StateOperation.Add )
				{
					interpretorStarted = (bool)stateList.Value;
				}
				else
				{
					interpretorStarted = true;
				}

				this.redirectedBack_ = ! interpretorStarted;

                this.UpdateCaptionOrInterpretationButton(this.redirectedBack_);
			}
            catch (Exception)
            {
            }
		}


        /// <summary>
        /// Deferred to the UI thread with BeginInvoke. Not redirected selects LeftUp and sets mic
        /// mute true on the local session. Redirected selects RightDown and sets mic mute false.
        /// The session step is skipped while sessionInfo_ is unknown, and the session is looked up
        /// again by id.
        /// </summary>
        private void UpdateCaptionOrInterpretationButton(bool redirected)
        {
            if (this.InvokeRequired)
            {
                // Call back in the appropriate user-interface thread.
                this.BeginInvoke(
                    new Action<bool>(
                        this.UpdateCaptionOrInterpretationButton), new object[] { redirected } );
                return;
            }

            if (!redirected)
            {
                this.toggleCaptionOrInterpretation_.State = ToggleButton.ToggleState.LeftUp;
            }
            else
            {
                this.toggleCaptionOrInterpretation_.State = ToggleButton.ToggleState.RightDown;
            }

            if (this.sessionInfo_ != null)
            {
                this.cs_SetClientAudioProperty(
                    this.sessionInfo_.SessionId, 
                    CMCCommonDefs.CMC_AUDIO_MIC_MUTE, 
                    !redirected);
            }

            this.UpdateUi();
            this.MonitorState();
        }

		/// <summary>
		/// Names are read live through GetUserName whenever the UI is rebuilt, so a name change
		/// only needs a refresh on the UI thread.
		/// </summary>
		private void IstmStateNameChanged(
			IClassRoom classRoom, 
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			try
			{
				if ( this.InvokeRequired )
				{
					this.Invoke(
						new STMUserPropertyChanged(this.IstmStateNameChanged),
						new object[] {classRoom, user, name, stateList, op} );
					return;
				}

				this.UpdateUi();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Roles other than interpreter drop the redirected delegate list. A delegate then
		/// re-applies its toggle and mic mute for its own update only. For an interpreter, only its
		/// own property matters. The value is cast to IUser; a wrong type throws
		/// InvalidCastException, which is ignored. Add appends, so a repeated user appears twice,
		/// and a removal drops the first occurrence.
		/// </summary>
		private void IstmStateDelegatesIfRedirectedDuringSessionChanged(
			IClassRoom classRoom,
			IUser user, 
			string name,
			IStateList stateList,
			StateOperation op)
		{
			try
			{
                IUser myUserInterface = null;
                stm_.WhoAmI(ref myUserInterface);

                if ( myRole_ != Role.Interpreter )
                {
                    delegates_.Clear();
                    if ( myRole_ != Role.Delegate )
                    {
						return;
                    }

					if (! user.Equals(myUserInterface))
					{
						return;
					}
					UpdateCaptionOrInterpretationButton(redirectedBack_);

					return;
                }

                if ( !user.Equals( myUserInterface ) )
                { // The delegate state resource is broadcast, this 
                    //message is irrelevant
                    return;
                }

                try
                {
                    IUser delegatee = (IUser)stateList.Value;
                    if ( null != delegatee )
                    {
                        if (op == StateOperation.Add)
                        {
                            this.delegates_.Add(delegatee);
                        }
                        else
                        {
                            this.delegates_.Remove(delegatee);
                        }

                        // The remaining delegates are sent the flag true only while the
                        // interpreter is neither redirected back nor monitoring.
                        this.UpdateRedirectedDelegateList(
                            !redirectedBack_
                            && !monitorState_);
                    }
                
                }
                catch (System.InvalidCastException)
                {
                }
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Applies to an interpreter with a known own session only. It sends the mic mute property
		/// with value connect to each user in delegates_ and then to mySession_, through a
		/// ServerClient property set. For example, connect true sends mic mute true to every listed
		/// delegate and to the session.
		/// </summary>
		private void UpdateRedirectedDelegateList( bool connect )
		{
			try
			{
				if ( this.myRole_ != Role.Interpreter 
					|| this.mySession_ == null )
				{
					return;
				}

                IUser me = null;
                this.stm_.WhoAmI(ref me);

                foreach (IUser u in this.delegates_)
                {
                    this.cs_SetClientProperty(me, u, connect);
                }

                this.cs_SetClientProperty(me, this.mySession_, connect);
			}
			catch (Exception)
			{
			}
		}
		#endregion

        /// <summary>
        /// Changes states of UI panel. Must not be called from an interaction-thread.
        ///     Note: This methods cannot be called during the time-frame of a control
        ///     interaction message.
        /// </summary>
        public void SetCommand(CommandType cmd)
        {
            try
            {
                // Any command other than Enable, Disable or Pause is ignored. Each call runs the
                // matching setup again, even if the state is already the same.
                switch (cmd)
                {
                    case CommandType.Enable:
                        this.SetUiElements(MainState.Enabled);
                        break;
                    case CommandType.Disable:
                        this.SetUiElements(MainState.Disabled);
                        break;
                    case CommandType.Pause:
                        this.SetUiElements(MainState.Paused);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Set button control to specified appearance.
        /// </summary>
		public void SetControlImage(
			ControlType control,
			System.Drawing.Image normalImage,
			System.Drawing.Image hoverImage,
			System.Drawing.Image clickedImage,
			System.Drawing.Image disabledImage)
		{
			try
			{
				ButtonControl.Button button = null;
				ButtonToggleControl.ToggleButton toggleButton = null;
				// ButtonRecord is the only type mapped to the toggle button. Any unknown type
				// leaves both targets null, so SetButtonImages sets nothing.
				switch (control)
				{
					case ControlType.ButtonInterpreterPrev:
						button = this.buttonPrevInterpreter_;
						break;
					case ControlType.ButtonInterpreterNext:
						button = this.buttonNextInterpreter_;
						break;
					case ControlType.Preset0:
						button = this.buttonPreset0;
						break;
					case ControlType.Preset1:
						button = this.buttonPreset1;
						break;
					case ControlType.Preset2:
						button = this.buttonPreset2;
						break;
					case ControlType.Preset3:
						button = this.buttonPreset3;
						break;
					case ControlType.ButtonRecord:
						toggleButton = this.toggleCaptionOrInterpretation_;
						break;
					case ControlType.ButtonMute:
						button = this.buttonMute_;
						break;
					default:
						button = null;
						break;
				}
				SetButtonImages(
					normalImage, hoverImage, clickedImage, disabledImage, 
					button, toggleButton);
			}
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// Plain buttons take the four images in order. The toggle takes eight: the four followed
        /// by click, hover, normal and disabled, the first set mirrored for the second side. Either
        /// control is resized to the normal image. A null normal image throws on Width, and the
        /// exception is swallowed.
        /// </summary>
        private static void SetButtonImages(
            Image normalImage,
            Image hoverImage,
            Image clickedImage,
            Image disabledImage,
            ButtonControl.Button button,
            ToggleButton toggleButton)
        {
            try
            {
                if (button != null)
                {
                    Image[] images = { normalImage, hoverImage, clickedImage, disabledImage };
                    button.SetImages(images);
                    button.Size = new Size(normalImage.Width, normalImage.Height);
                    button.SetProperty(ButtonControl.ButtonProperty.EnableDefaultHoverState, true);
                }
                if (toggleButton != null)
                {
                    Image[] buttonImages 
                        = { normalImage, hoverImage, clickedImage, disabledImage, 
                              clickedImage, hoverImage, normalImage, disabledImage };
                    toggleButton.SetButtonImage(buttonImages);
                    toggleButton.Size = new Size(normalImage.Width, normalImage.Height);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Show(System.Drawing.Point point)
        {
            this.Location = point;
            this.Show();
        }

        /// <summary>
        /// A null image is ignored. Otherwise the control is resized to exactly the image's width
        /// and height.
        /// </summary>
        public void SetBackgroundImage(System.Drawing.Image image)
        {
            if (image == null)
            {
                return;
            }

            this.BackgroundImage = image;

            this.Size = new System.Drawing.Size(
                image.Width, image.Height);
        }

		#region UI Utility Functions
        /// <summary>
        /// Fetches a fresh record of the user from the state manager by room name, so property
        /// reads see current state. Returns null if the room is gone or any call throws.
        /// </summary>
        private IUser LookupUserRecord(IClassRoom classRoom, IUser user)
        {
			try
			{
				IClassRoom classRoomInterface 
					= stm_.ClassRoomListInterface.GetClassRoomInterface( classRoom.Name );
				if ( classRoomInterface != null )
				{
					return classRoomInterface.UserListInterface.GetUserInterface(user);
				}
				return null;
			}
            catch (Exception)
            {
				return null;
            }
        }

        /// <summary>
        /// Returns an empty string when no class room is known or the user has no record. Otherwise
        /// it returns the stored name property as is, which may be null.
        /// </summary>
        private string GetUserName(IUser iUser)
        {
            if (this.classRoom_ == null)
            {
                return string.Empty;
            }
            iUser = this.LookupUserRecord(this.classRoom_, iUser);

            if (null == iUser)
            {
                return string.Empty;
            }

            return (string)iUser.StateListInterface.GetProperty(TextIds.StateName);
        }

        private string GetUserLanguage(IUser iUser)
        {
            if (this.classRoom_ == null)
            {
                return string.Empty;
            }
            iUser = this.LookupUserRecord(this.classRoom_, iUser);

            if (null == iUser)
            {
                return string.Empty;
            }

            return (string)iUser.StateListInterface.GetProperty(TextIds.StateLanguageName);
        }

        /// <summary>
        /// Returns null instead of an empty string when unknown, because UpdateInterpreter fills a
        /// missing id only while it is null, and IsValidInterpreter treats null as no session.
        /// </summary>
        private string GetUserSessionId(IUser iUser)
        {
            if (this.classRoom_ == null)
            {
                return null;
            }
            iUser = this.LookupUserRecord(this.classRoom_, iUser);

            if (null == iUser)
            {
                return null;
            }

            return (string)iUser.StateListInterface.GetProperty(TextIds.StateInterpreterSessionIdName);
        }

        private Role GetUserRole(IUser iUser)
        {
            if (this.classRoom_ == null)
            {
                return Role.None;
            }

            iUser = this.LookupUserRecord(this.classRoom_, iUser);

            if (null == iUser)
            {
                return Role.None;
            }

            object role = iUser.StateListInterface.GetProperty(TextIds.StateRoleName);
            if (null == role)
            {
                return Role.None;
            }

            return (Role)role;
        }

        /// <summary>
        /// Returns 0 when there is no room, no record or no preset property, so a user without a
        /// preset compares equal to an interpreter whose myPresetId_ is 0.
        /// </summary>
        private int GetInterpreterPresetId(IUser user)
        {
            if (this.classRoom_ == null)
            {
                return 0;
            }

            user = this.LookupUserRecord(this.classRoom_, user);

            if (null == user)
            {
                return 0;
            }

            object presetId 
                = user.StateListInterface.GetProperty(TextIds.StatePresetIdName);

            if (null == presetId)
            {
                return 0;
            }


            return (int)presetId;
        }

        /// <summary>
        /// Publishes one property on the local user in classRoom_, visible to all users. Does
        /// nothing until both the manager and the class room are known. The name and language boxes
        /// call this on every text change.
        /// </summary>
        private void SetStmProperty(string name, object value)
        {
            if ( stm_ == null )
            {
                return;
            }

            if ( this.classRoom_ == null )
            {
                return;
            }

            IUser iUser = null;
            this.stm_.WhoAmI(ref iUser);

            PropertyBag pb = new PropertyBag();
            pb.Add( name, value );
            pb.VisibleToAll = true;

            this.stm_.CommonOperationsInterface.SetState(
                this.classRoom_, iUser, pb);
        }

        /// <summary>
        /// Removal sends a bag holding only the name, with a null value, visible to all users.
        /// </summary>
        private void RemoveStmProperty(string name)
        {
            if ( stm_ == null )
            {
                return;
            }

            if ( this.classRoom_ == null )
            {
                return;
            }

            IUser iUser = null;
            this.stm_.WhoAmI(ref iUser);

            PropertyBag pb = new PropertyBag( );
            pb.Add( name, null );
            pb.VisibleToAll = true;
            this.stm_.CommonOperationsInterface.RemoveState(
                this.classRoom_, iUser, pb);
        }

		/// <summary>
		/// Asks the state manager to monitor the given item for the local user with two property
		/// bags. The second bag repeats the first and adds mic mute set to redirect and speaker
		/// mute set to true.
		/// </summary>
		private void SetupDelegate(IItem me, IItem interpretee, bool redirect)
		{
			PropertyBag pb1 = new PropertyBag();
			pb1.SetProperty( CMCCommonDefs.CMC_AUDIO_STREAM_SOURCE_TYPE, 1 );
			pb1.SetProperty(
				CMCCommonDefs.CMC_AUDIO_CONNECTION_TYPE,
				CMCCommonDefs.CMC_AUDIO_CONNECTION_TYPE_NETWORK );
			pb1.SetProperty(
				CMCCommonDefs.CMC_AUDIO_STREAM_LOOPBACK,
				0 );
			pb1.SetProperty(
				CMCCommonDefs.CMC_AUDIO_STREAM_CAPTURE_DEVICE,
				1 );

			PropertyBag pb2 = new PropertyBag();
			pb2.SetProperty( 
				CMCCommonDefs.CMC_AUDIO_STREAM_SOURCE_TYPE, 
				1 );
			pb2.SetProperty(
				CMCCommonDefs.CMC_AUDIO_CONNECTION_TYPE,
				CMCCommonDefs.CMC_AUDIO_CONNECTION_TYPE_NETWORK );
			pb2.SetProperty(
				CMCCommonDefs.CMC_AUDIO_STREAM_LOOPBACK,
				0 );
			pb2.SetProperty(
				CMCCommonDefs.CMC_AUDIO_STREAM_CAPTURE_DEVICE,
				1 );
			pb2.SetProperty( CMCCommonDefs.CMC_AUDIO_MIC_MUTE, redirect );
			pb2.SetProperty( CMCCommonDefs.CMC_AUDIO_SPEAKER_MUTE, true );
			this.stm_.AudioOperationsInterface.Monitor(
				this.classRoom_, me, interpretee, pb1, pb2 );
		}

		/// <summary>
		/// Starts audio on the given session, recording to the student channel with the mic muted.
		/// It is only called with mySession_ from PresetUpdate's Start path.
		/// </summary>
		private void StartDelegate(ISession session)
		{
			PropertyBag pb = new PropertyBag();
			pb.SetProperty(
				CMCCommonDefs.CMC_AUDIO_STREAM_LOOPBACK,
				0 );
			pb.SetProperty(
				CMCCommonDefs.CMC_AUDIO_STREAM_CAPTURE_DEVICE,
				1 );
			pb.SetProperty(
				CMCCommonDefs.CMC_AUDIO_RECORD_TO,
				CMCCommonDefs.CMC_AUDIO_RECORD_TO_STUDENT_CH );
			pb.SetProperty(
				CMCCommonDefs.CMC_AUDIO_MIC_MUTE,
				true );
			this.stm_.AudioOperationsInterface.StartAudio(
				this.classRoom_, session, pb );
		}

		/// <summary>
		/// Sets only the mic mute property, with value redirect, between the local user and the
		/// given item.
		/// </summary>
		private void cs_SetClientProperty(
			IItem me,
			IItem interpretee,
			bool redirect)
		{
			PropertyBag pb = new PropertyBag();
			pb.SetProperty( CMCCommonDefs.CMC_AUDIO_MIC_MUTE, redirect );

			this.stm_.AudioOperationsInterface.SetProperties(
				this.classRoom_,
				me,
				interpretee, 
				pb,
				UtilPropertySetType.ServerClient ); 
		}

		/// <summary>
		/// Does nothing if either end is null, so teardown before any session is known makes no
		/// call.
		/// </summary>
		private void StopDelegate(IItem me, IItem interpretee)
		{
			if ( me == null || interpretee == null ) // not running?
			{
				return;
			}

			this.stm_.AudioOperationsInterface.EndAudio( 
				this.classRoom_, me, interpretee );
		}

		private void cs_EndAudio(ISession session)
		{
			if ( session != null )
			{
				this.stm_.AudioOperationsInterface.EndAudio( 
					this.classRoom_, session );
			}
		}

		/// <summary>
		/// Applies one audio property to the local user's own session. It does nothing until
		/// sessionInfo_ is known, so the delegate mutes in PresetUpdate are skipped before then.
		/// </summary>
		private void cs_SetClientProperty(string subName, object value)
		{
			if ( this.sessionInfo_ == null )
			{
				return;
			}

			IUser me = null;
			this.stm_.WhoAmI(ref me);

			PropertyBag pb = new PropertyBag( );
			pb.SetProperty( subName, value );

			this.stm_.AudioOperationsInterface.SetProperties(
				this.classRoom_,
				me, 
				this.sessionInfo_, 
				pb, 
				UtilPropertySetType.ServerClient );
		}

		private void SetAudioPropertyOnSession(
			string sessionId, 
			string subName, 
			object value )
		{
			ISession session = this.SearchSessionInfo( sessionId );
			if (null == session)
			{
				return;
			}

			IUser me = null;
			this.stm_.WhoAmI(ref me);

			PropertyBag pb = new PropertyBag();
			pb.SetProperty( subName, value );

			this.stm_.AudioOperationsInterface.SetProperties(
				this.classRoom_,
				me, 
				session, 
				pb, 
				UtilPropertySetType.ServerClient );
		}

		/// <summary>
		/// Looks the session up again by id and returns quietly if it is gone. Unlike
		/// SetAudioPropertyOnSession, it uses SetAudioPropertiesUnderSession with the session
		/// before the user.
		/// </summary>
		private void cs_SetClientAudioProperty(
			string sessionId,
			string subName, 
			object value )
		{
			ISession session = this.SearchSessionInfo( sessionId );
			if (null == session)
			{
				return;
			}

			IUser me = null;
			this.stm_.WhoAmI(ref me);

			PropertyBag pb = new PropertyBag();
			pb.SetProperty( subName, value );

			this.stm_.AudioOperationsInterface.SetAudioPropertiesUnderSession(
				this.classRoom_, session, me, pb );
		}

		/// <summary>
		/// Target of the deferred call; passing false lets the second pass run directly on the UI
		/// thread.
		/// </summary>
		private void UpdateResource()
		{
			this.UpdateResource( false );
		}

        /// <summary>
        /// Update resource strings (language).
        /// </summary>
		private void UpdateResource( bool beInvoked )
		{
			try
			{
				if ( this.IsHandleCreated )
				{
					// Update tooltips.
					if ( this.InvokeRequired || beInvoked )
					{
						// Always defers when asked, even when already on the UI thread. The
						// refresh then runs later through the parameterless overload.
						this.BeginInvoke( new Action(this.UpdateResource) );
						return;
					}

					// Resets all preset tooltips to their defaults. This also replaces any
					// assigned-preset tooltip set by SetPresetImage.
					this.buttonPreset0.Tooltip 
						= this.GetString(
							TextIds.None, 
							TextIds.NoneControlToolTip);

					this.buttonPreset1.Tooltip 
						= this.GetString(
							TextIds.MoveUp, 
							TextIds.DefaultControlToolTip);

					this.buttonPreset2.Tooltip 
						= this.GetString(
							TextIds.MoveUp, 
							TextIds.DefaultControlToolTip);

					this.buttonPreset3.Tooltip 
						= this.GetString(
							TextIds.MoveUp, 
							TextIds.DefaultControlToolTip);

					this.UpdateUi(false);
				}
			}
			catch (Exception)
			{
			}
		}

        private void UpdateUi()
        {
            UpdateUi( false );
        }

        /// <summary>
        /// Passing true forces a deferred run through BeginInvoke, even on the UI thread. The
        /// deferred call takes the parameterless overload, which runs directly.
        /// </summary>
        private void UpdateUi(bool beinvoked)
        {
            try
            {
                if ( this.InvokeRequired || beinvoked )
                {
                    // Call back in the appropriate user-interface thread.
                    this.BeginInvoke( new Action(this.UpdateUi) );
                    return;
                }

                bool enabled = (this.ActivityState == MainState.Enabled);

                // Visibility follows role and Enabled state. Delegates and interpreters see the
                // toggle, observers see only the name, and role None hides the whole control and
                // leaves the other widgets as they were. The translation icons show the
                // not-redirected or redirected state; an interpreter also counts requested
                // monitoring as off.
                switch( this.myRole_ )
                {
                    case Role.Delegate:
                        this.Visible = enabled;
                        this.textBoxDelegateLanguage_.Visible = false;
                        this.labelDelegateLanguage_.Visible = false; 
                        this.textBoxDelegateName_.Visible = enabled;
                        this.labelDelegateName_.Visible = enabled;
                        this.toggleCaptionOrInterpretation_.Visible = enabled;
                        this.buttonMute_.Visible = false;
                        this.pictureBoxTranslationOn_.Visible 
                            = !this.redirectedBack_ && enabled;
                        this.pictureBoxTranslationOff_.Visible 
                            = this.redirectedBack_ && enabled;
                        this.labelDelegateState_.Text 
                            = this.GetString(
                                TextIds.CaptionDelegate,
                                TextIds.CaptionDelegateText);
                        this.toggleCaptionOrInterpretation_.Enabled = true;
                        break;
                    case Role.Interpreter:
                        this.Visible = enabled;
                        this.textBoxDelegateLanguage_.Visible = enabled;
                        this.labelDelegateLanguage_.Visible = enabled; 
                        this.textBoxDelegateName_.Visible = enabled;
                        this.labelDelegateName_.Visible = enabled;
                        this.toggleCaptionOrInterpretation_.Visible = enabled;
                        this.buttonMute_.Visible = enabled;
                        this.pictureBoxTranslationOn_.Visible 
                            = !this.redirectedBack_ && !this.monitorState_ && enabled;
                        this.pictureBoxTranslationOff_.Visible 
                            = (this.redirectedBack_ || this.monitorState_) && enabled;
                        this.labelDelegateState_.Text 
                            = this.GetString(
                                TextIds.CaptionInterpreter,
                                TextIds.CaptionInterpreterText)
                            + TextIds.Comma
                            + this.GetString(
                                TextIds.CaptionPresetId,
                                TextIds.CaptionPresetIdText)
                            + TextIds.Colon 
                            + myPresetId_.ToString(TextIds.Format2Digit);
                        this.toggleCaptionOrInterpretation_.Enabled = true;
                        break;
                    case Role.Observer:
                        this.Visible = enabled;
                        this.textBoxDelegateLanguage_.Visible = false;
                        this.labelDelegateLanguage_.Visible = false; 
                        this.textBoxDelegateName_.Visible = enabled;
                        this.labelDelegateName_.Visible = enabled;
                        this.toggleCaptionOrInterpretation_.Visible = false;
                        this.buttonMute_.Visible = false;
                        this.pictureBoxTranslationOn_.Visible = false;
                        this.pictureBoxTranslationOff_.Visible = false;
                        this.labelDelegateState_.Text 
                            = this.GetString(
                                TextIds.CaptionObserver,
                                TextIds.CaptionObserverText);
                        break;
					case Role.None:
						this.Visible = false;
						this.labelDelegateState_.Text = string.Empty;
						break;
                }

                // Overrides the per-role Enabled values set above, so while monitoring is
                // requested the toggle is disabled for every role. The mute button is enabled only
                // while the toggle is RightDown and monitoring is off.
                this.toggleCaptionOrInterpretation_.Enabled = !this.monitorState_;
                if (this.toggleCaptionOrInterpretation_.State 
                    == ToggleButton.ToggleState.RightDown)
                {
                    this.buttonMute_.Enabled = !this.monitorState_;
                }
                else
                {
                    this.buttonMute_.Enabled = false;
                }

                this.labelPresetIdData_.Text 
                    = this.GetString(
                        TextIds.CaptionPresetId,
                        TextIds.CaptionPresetIdText)
                    + TextIds.Colon
                    + this.currPresetId_.ToString(TextIds.Format2Digit);

                // For a current preset, lists the names of everyone on it, each followed by its
                // language in parentheses when non-empty, joined with the comma constant. For two
                // entries this gives name1(lang1), name2, with the separator only between entries.
                // The default text appears when the preset has no entries, and the none text
                // appears for preset 0.
                if ( this.currPresetId_ != 0 )
                {
                    int i;
                    IList<ParticipantEntry> interpreters 
                        = this.FindInterpreters(this.interpreters_, this.currPresetId_);
                    if (null != interpreters)
                    {
                        string text = string.Empty;
                        for (i = 0; i < interpreters.Count; i++)
                        {
                            text += this.GetUserName(interpreters[i].User)
                                + ((null != interpreters[i].Language)
                                   && ! interpreters[i].Language.Equals(string.Empty)
                                 ? TextIds.LeftParen + interpreters[i].Language 
                                 + TextIds.RightParen : string.Empty);

                            if (i != interpreters.Count - 1)
                            {
                                text += TextIds.Comma;
                            }
                        }
                        this.labelPresetIdLabel_.Text = text;
                    }
                    else
                    {
                        this.labelPresetIdLabel_.Text 
                            = this.GetString(
                                TextIds.Default,
                                TextIds.DefaultText);
                    }
                }
                else
                {
                    this.labelPresetIdLabel_.Text 
                        = this.GetString(
                            TextIds.None,
                            TextIds.NoneControlToolTip);
                }

                if ( this.currPresetId_ != 0 )
                {
                    this.labelPresetIdData_.ForeColor = System.Drawing.Color.Black;
                    this.labelPresetIdLabel_.ForeColor = System.Drawing.Color.Black;
                }
            }
            catch ( Exception )
            {
            }
        }

		/// <summary>
		/// Sends Monitor once when enabled and any of redirectedBack_, monitorState_ or
		/// delegateListenOriginal_ is set. It sends Unmonitor once when all are clear or the
		/// control is not enabled. monitored_ suppresses repeats; for example, setting
		/// monitorState_ while already redirected sends nothing more. The returned status is not
		/// checked.
		/// </summary>
		private void MonitorState()
		{
			try
			{
                if (this.stm_ != null)
                {
                    if (this.ActivityState == MainState.Enabled)
                    {
                        if (this.redirectedBack_ || this.monitorState_
                            || this.delegateListenOriginal_)
                        {
                            if (!this.monitored_)
                            {
                                NCommon.TError status = new NCommon.TError();
                                this.stm_.PlayerOperationsInterface.EventCall(
                                    NCommon.TEventCall.Monitor, ref status, 0);
                                this.monitored_ = true;
                            }
                        }
                        else
                        {
                            if (this.monitored_)
                            {
                                NCommon.TError status = new NCommon.TError();
                                this.stm_.PlayerOperationsInterface.EventCall(
                                    NCommon.TEventCall.Unmonitor, ref status, 0);
                                this.monitored_ = false;
                            }
                        }
                    }
                    else
                    {
                        if (this.monitored_)
                        {
                            NCommon.TError status = new NCommon.TError();
                            this.stm_.PlayerOperationsInterface.EventCall(
                                NCommon.TEventCall.Unmonitor, ref status, 0);
                            this.monitored_ = false;
                        }
                    }
                }
            }
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Runs synchronously on the UI thread. stm_ must be set, since WhoAmI is called without a
		/// check and the exception would be swallowed.
		/// </summary>
		private void EnableUi()
		{
			try
			{
				if ( this.InvokeRequired )
				{
					this.Invoke( new Action(this.EnableUi) );
					return;
				}

				IUser me = null;
				stm_.WhoAmI( ref me );
				// Setting the text raises TextChanged, which publishes the name back to the state
				// manager through SetStmProperty.
				this.textBoxDelegateName_.Text = this.GetUserName( me );
				this.toggleCaptionOrInterpretation_.State = ToggleButton.ToggleState.LeftUp;
				this.redirectedBack_ = false;
				// Resets routing to no preset and starts the interpreter's own session audio.
				// SetUiElements has already set state_ to Enabled, so PresetUpdate does not turn
				// Start into Stop.
				this.PresetUpdate( null, ActivityAction.Start );
				// Replays each entry through UpdateInterpreter, which fills a missing SessionId
				// from room state and drops entries left with slot 0 and role None. With
				// currPresetId_ now 0, none of the entries is reconnected here.
				foreach ( ParticipantEntry entry in interpreters_ )
				{
					this.UpdateInterpreter( entry.User, entry.Slot, entry.Role );
				}
				this.UpdateUi();
				this.MonitorState();
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Clears stored presets and images, resets the toggle and flags, and stops routing.
		/// UpdateUi then hides the controls, MonitorState sends Unmonitor if needed because the
		/// state is no longer Enabled, and the original-listening property is withdrawn.
		/// </summary>
		private void DisableUi()
		{
			try
			{
				for ( int i = 0; i < 4; i++ )
				{
					this.preset_[i] = 0;
				}
				SetPresetImage(this.buttonPreset1, false, 1, null);
				SetPresetImage(this.buttonPreset2, false, 2, null);
				SetPresetImage(this.buttonPreset3, false, 3, null);
				this.toggleCaptionOrInterpretation_.State = ToggleButton.ToggleState.LeftUp;
				this.redirectedBack_ = false;
				this.delegateListenOriginal_ = false;
				this.StopPresetConnection();
				this.UpdateUi();
				this.MonitorState();
				this.RemoveStmProperty( TextIds.StateOriginalListeningName );
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Paused does no work on entry. Because it is not Enabled, later PresetUpdate and
		/// MonitorState calls treat it like Disabled.
		/// </summary>
		private void PauseUi()
		{
		}

		/// <summary>
		/// state_ is assigned before EnableUi or DisableUi runs, because PresetUpdate and UpdateUi
		/// read ActivityState. The event is raised only on an actual change and after the state's
		/// setup has run.
		/// </summary>
		private void SetUiElements( MainState state )
		{
			MainState oldState = this.state_;
			this.state_ = state;
			bool changed = oldState != this.state_;
			switch ( this.state_ )
			{
				case MainState.Enabled:
					this.EnableUi();
					break;
				case MainState.Disabled:
					this.DisableUi();
					break;
				case MainState.Paused:
					this.PauseUi();
					break;
			}

			if ( changed )
			{
				ActivityStateChangedHandler handler = this.OnActivityStateChanged;
				if ( handler != null )
				{
					handler( this.state_ );
				}
			}
		}

		public MainState ActivityState
		{
			get
			{
				return this.state_;
			}
		}

		/// <summary>
		/// Returns the first manifest resource, in the order GetManifestResourceNames gives, whose
		/// full name ends with name. Returns null if none matches.
		/// </summary>
		private Stream GetStream( string name )
		{
			string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
			for ( int i = 0; i < names.Length; i++ )
			{
				if ( names[i].EndsWith( name ) )
				{
					return Assembly.GetExecutingAssembly().GetManifestResourceStream( names[i] );
				}
			}
			return null;
		}

		/// <summary>
		/// An entry qualifies only when it has the Interpreter role, a non-zero slot and a non-null
		/// session id.
		/// </summary>
		private bool IsValidInterpreter( ParticipantEntry entry )
		{
			return entry != null 
				&& entry.Role == Role.Interpreter 
				&& entry.Slot != 0 
				&& entry.SessionId != null;
		}
		#endregion

		#region Control events
		/// <summary>
		/// Moves to the valid interpreter, not on the local user's own preset, with the smallest
		/// slot strictly above currPresetId_. For example, current 2 with slots 1, 3 and 5 selects
		/// 3, and from 0 it selects the lowest slot. If none exists, nothing changes.
		/// </summary>
		private void buttonPrevInterpreter_EventButton(object sender, ButtonControl.MyEventArgs e)
		{
			ParticipantEntry candidate = null;
			int smallest = int.MaxValue;
			bool found = false;
			for ( int i = 0; i < interpreters_.Count; i++ )
			{
				if ( IsValidInterpreter( interpreters_[i] ) && interpreters_[i].Slot != myPresetId_ )
				{
					int diff = interpreters_[i].Slot - currPresetId_;
					if ( diff > 0 && diff < smallest )
					{
						smallest = diff;
						candidate = interpreters_[i];
						found = true;
					}
				}
			}

			if ( found )
			{
				this.PresetUpdate( candidate );
			}
		}

		/// <summary>
		/// Does nothing at preset 0. Otherwise it selects the valid interpreter, not on the local
		/// user's own preset, with the largest slot strictly below the current one. For example,
		/// current 3 with slots 1, 2 and 5 selects 2. When there is none, such as current 1,
		/// candidate stays null and routing drops to no preset.
		/// </summary>
		private void buttonNextInterpreter__EventButton(object sender, ButtonControl.MyEventArgs e)
		{
			if ( currPresetId_ == 0 )
			{
				return;
			}

			ParticipantEntry candidate = null;
			int smallest = int.MaxValue;
			for ( int i = 0; i < interpreters_.Count; i++ )
			{
				if ( IsValidInterpreter( interpreters_[i] ) && interpreters_[i].Slot != myPresetId_ )
				{
					int diff = currPresetId_ - interpreters_[i].Slot;
					if ( diff > 0 && diff < smallest )
					{
						smallest = diff;
						candidate = interpreters_[i];
					}
				}
			}

			this.PresetUpdate( candidate );
		}

		/// <summary>
		/// Publishes on every keystroke; it also runs when EnableUi fills in the name.
		/// </summary>
		private void textBoxDelegateName__TextChanged(object sender, EventArgs e)
		{
			this.SetStmProperty( TextIds.StateName, this.textBoxDelegateName_.Text );
		}

		private void textBoxDelegateLanguage__TextChanged(object sender, EventArgs e)
		{
			this.SetStmProperty( TextIds.StateLanguageName, this.textBoxDelegateLanguage_.Text );
		}

		/// <summary>
		/// Only active for an interpreter with the toggle at RightDown. Pressing clears
		/// redirectedBack_ and releasing sets it. When the flag actually changes, redirected
		/// delegates are sent the flag true only while not redirected and not monitoring.
		/// </summary>
		private void buttonMute_EventMouse(object sender, ButtonControl.MyMouseEventArgs e)
		{
			if ( this.toggleCaptionOrInterpretation_.State == ToggleButton.ToggleState.RightDown 
				&& myRole_ == Role.Interpreter )
			{
				bool wasRedirected = this.redirectedBack_;
				if ( e.Event == ButtonControl.EventTypeButton.DOWN )
				{
					this.redirectedBack_ = false;
					this.UpdateUi(true);
					this.MonitorState();
				}
				else if ( e.Event == ButtonControl.EventTypeButton.UP )
				{
					this.redirectedBack_ = true;
					this.UpdateUi(true);
					this.MonitorState();
				}

				if ( wasRedirected != this.redirectedBack_ )
				{
					this.UpdateRedirectedDelegateList( !this.redirectedBack_ && !this.monitorState_ );
				}
			}
		}

		/// <summary>
		/// For an interpreter, left clears redirectedBack_ and right sets it. For a delegate, left
		/// mutes the mic on its own session and clears redirectedBack_, while right unmutes and
		/// sets it. Observers are ignored.
		/// </summary>
		private void toggleOriginal_EventButton(object sender, ButtonToggleControl.MyEventArgs e)
		{
			if ( myRole_ == Role.Interpreter )
			{
				bool wasRedirected = this.redirectedBack_;
				if ( e.Event == ButtonToggleControl.EventTypeButton.LEFT )
				{
					this.redirectedBack_ = false;
					this.UpdateUi(true);
					this.MonitorState();
				}
				else if ( e.Event == ButtonToggleControl.EventTypeButton.RIGHT )
				{
					this.redirectedBack_ = true;
					this.UpdateUi(true);
					this.MonitorState();
				}

				if ( wasRedirected != this.redirectedBack_ )
				{
					// After a real change, the toggle stays disabled until the published
					// original-listening value comes back through
					// IstmStateOriginalListeningChanged, which re-enables it.
					this.toggleCaptionOrInterpretation_.Enabled = false;
					this.UpdateRedirectedDelegateList( !this.redirectedBack_ && !this.monitorState_ );
					this.SetStmProperty( TextIds.StateOriginalListeningName, this.redirectedBack_ );
					return;
				}
			}
			else if ( myRole_ == Role.Delegate )
			{
				if ( e.Event == ButtonToggleControl.EventTypeButton.LEFT )
				{
					if ( this.sessionInfo_ != null )
					{
						this.cs_SetClientAudioProperty( this.sessionInfo_.SessionId, CMCCommonDefs.CMC_AUDIO_MIC_MUTE, true );
					}
					this.redirectedBack_ = false;
					this.UpdateUi(true);
					this.MonitorState();
					return;
				}

				if ( e.Event == ButtonToggleControl.EventTypeButton.RIGHT )
				{
					if ( this.sessionInfo_ != null )
					{
						this.cs_SetClientAudioProperty( this.sessionInfo_.SessionId, CMCCommonDefs.CMC_AUDIO_MIC_MUTE, false );
					}
					this.redirectedBack_ = true;
					this.UpdateUi(true);
					this.MonitorState();
				}
			}
		}

		/// <summary>
		/// One-shot: the timer stops itself. Each preset button 1 to 3 still held down stores
		/// currPresetId_ and switches to its active image. For example, holding preset 2 for a
		/// second while on preset 4 stores 4, and a later click on preset 2 jumps there.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			this.timer_.Stop();
			this.presetHeld_ = false;

			if ( this.buttonPreset1.State == ButtonControl.EventTypeButton.DOWN )
			{
				this.preset_[1] = currPresetId_;
				SetPresetImage(this.buttonPreset1, true, 1, this.FindInterpreters(interpreters_, currPresetId_));
			}
			if ( this.buttonPreset2.State == ButtonControl.EventTypeButton.DOWN )
			{
				this.preset_[2] = currPresetId_;
				SetPresetImage(this.buttonPreset2, true, 2, this.FindInterpreters(interpreters_, currPresetId_));
			}
			if ( this.buttonPreset3.State == ButtonControl.EventTypeButton.DOWN )
			{
				this.preset_[3] = currPresetId_;
				SetPresetImage(this.buttonPreset3, true, 3, this.FindInterpreters(interpreters_, currPresetId_));
			}
		}

		/// <summary>
		/// A click only acts when the stored preset differs from the current one. It selects the
		/// first valid interpreter on the stored slot; if there is none, PresetUpdate receives null
		/// and routing falls back to no preset.
		/// </summary>
		private void buttonPreset0_EventButton(object sender, ButtonControl.MyEventArgs e)
		{
			if ( e.Event == ButtonControl.EventTypeButton.CLICK && currPresetId_ != this.preset_[0] )
			{
				this.PresetUpdate( this.FindValidInterpreter( this.FindInterpreters( interpreters_, this.preset_[0] ) ) );
			}
		}

		private void buttonPreset1_EventButton(object sender, ButtonControl.MyEventArgs e)
		{
			if ( e.Event == ButtonControl.EventTypeButton.CLICK && currPresetId_ != this.preset_[1] )
			{
				this.PresetUpdate( this.FindValidInterpreter( this.FindInterpreters( interpreters_, this.preset_[1] ) ) );
			}
		}

		private void buttonPreset2_EventButton(object sender, ButtonControl.MyEventArgs e)
		{
			if ( e.Event == ButtonControl.EventTypeButton.CLICK && currPresetId_ != this.preset_[2] )
			{
				this.PresetUpdate( this.FindValidInterpreter( this.FindInterpreters( interpreters_, this.preset_[2] ) ) );
			}
		}

		private void buttonPreset3_EventButton(object sender, ButtonControl.MyEventArgs e)
		{
			if ( e.Event == ButtonControl.EventTypeButton.CLICK && currPresetId_ != this.preset_[3] )
			{
				this.PresetUpdate( this.FindValidInterpreter( this.FindInterpreters( interpreters_, this.preset_[3] ) ) );
			}
		}

		private void buttonPreset0_EventMouse(object sender, ButtonControl.MyMouseEventArgs e)
		{
		}

		private void buttonPreset1_EventMouse(object sender, ButtonControl.MyMouseEventArgs e)
		{
			this.HandlePresetMouse( e );
		}

		private void buttonPreset2_EventMouse(object sender, ButtonControl.MyMouseEventArgs e)
		{
			this.HandlePresetMouse( e );
		}

		private void buttonPreset3_EventMouse(object sender, ButtonControl.MyMouseEventArgs e)
		{
			this.HandlePresetMouse( e );
		}

		/// <summary>
		/// The first press starts the shared one-second timer. Further presses while a button is
		/// held are ignored. A release cancels the timer, so only a hold that lasts until it fires
		/// stores a preset.
		/// </summary>
		private void HandlePresetMouse( ButtonControl.MyMouseEventArgs e )
		{
			if ( e.Event == ButtonControl.EventTypeButton.DOWN )
			{
				if ( !this.presetHeld_ )
				{
					this.presetHeld_ = true;
					this.timer_.Stop();
					this.timer_.Start();
					return;
				}
			}
			else if ( e.Event == ButtonControl.EventTypeButton.UP )
			{
				this.presetHeld_ = false;
				this.timer_.Stop();
			}
		}
		#endregion

		#region Form overrides
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes designer components only on explicit disposal, then lets the base class
			// release the control.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Form components
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		private ButtonControl.Button buttonPrevInterpreter_;
		private ButtonControl.Button buttonNextInterpreter_;
		private ButtonControl.Button buttonPreset0;
		private ButtonControl.Button buttonPreset1;
		private ButtonControl.Button buttonPreset2;
		private ButtonControl.Button buttonPreset3;
		private System.Windows.Forms.Label labelPresetIdData_;
		private ButtonToggleControl.ToggleButton toggleCaptionOrInterpretation_;
		private System.Windows.Forms.Label labelPresetIdLabel_;
		private System.Windows.Forms.Label labelDelegateLanguage_;
		private System.Windows.Forms.TextBox textBoxDelegateLanguage_;
		private System.Windows.Forms.TextBox textBoxDelegateName_;
		private System.Windows.Forms.Label labelDelegateName_;
		private ButtonControl.Button buttonMute_;
		private System.Windows.Forms.PictureBox pictureBoxTranslationOff_;
		private System.Windows.Forms.PictureBox pictureBoxTranslationOn_;
		private System.Windows.Forms.Label labelDelegateState_;

		#region buildInterface
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterpretingControl.STSView));
			this.labelPresetIdData_ = new System.Windows.Forms.Label();
			this.labelPresetIdLabel_ = new System.Windows.Forms.Label();
			this.labelDelegateLanguage_ = new System.Windows.Forms.Label();
			this.textBoxDelegateLanguage_ = new System.Windows.Forms.TextBox();
			this.textBoxDelegateName_ = new System.Windows.Forms.TextBox();
			this.labelDelegateName_ = new System.Windows.Forms.Label();
			this.pictureBoxTranslationOff_ = new System.Windows.Forms.PictureBox();
			this.pictureBoxTranslationOn_ = new System.Windows.Forms.PictureBox();
			this.buttonMute_ = new ButtonControl.Button();
			this.toggleCaptionOrInterpretation_ = new ButtonToggleControl.ToggleButton();
			this.buttonPreset3 = new ButtonControl.Button();
			this.buttonPreset2 = new ButtonControl.Button();
			this.buttonPreset1 = new ButtonControl.Button();
			this.buttonPreset0 = new ButtonControl.Button();
			this.buttonNextInterpreter_ = new ButtonControl.Button();
			this.buttonPrevInterpreter_ = new ButtonControl.Button();
			this.labelDelegateState_ = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTranslationOff_)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTranslationOn_)).BeginInit();
			this.SuspendLayout();
			// 
			// labelPresetIdData_
			// 
			this.labelPresetIdData_.AutoSize = true;
			this.labelPresetIdData_.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(229)))), ((int)(((byte)(246)))));
			this.labelPresetIdData_.Location = new System.Drawing.Point(26, 78);
			this.labelPresetIdData_.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelPresetIdData_.Name = "labelPresetIdData_";
			this.labelPresetIdData_.Size = new System.Drawing.Size(37, 13);
			this.labelPresetIdData_.TabIndex = 6;
			this.labelPresetIdData_.Text = TextIds.PresetIdLabelText;
			// 
			// labelPresetIdLabel_
			// 
			this.labelPresetIdLabel_.AutoSize = true;
			this.labelPresetIdLabel_.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(229)))), ((int)(((byte)(246)))));
			this.labelPresetIdLabel_.Location = new System.Drawing.Point(65, 78);
			this.labelPresetIdLabel_.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelPresetIdLabel_.Name = "labelPresetIdLabel_";
			this.labelPresetIdLabel_.Size = new System.Drawing.Size(30, 13);
			this.labelPresetIdLabel_.TabIndex = 9;
			this.labelPresetIdLabel_.Text = "None";
			// 
			// labelDelegateLanguage_
			// 
			this.labelDelegateLanguage_.AutoSize = true;
			this.labelDelegateLanguage_.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(229)))), ((int)(((byte)(246)))));
			this.labelDelegateLanguage_.Location = new System.Drawing.Point(229, 26);
			this.labelDelegateLanguage_.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelDelegateLanguage_.Name = "labelDelegateLanguage_";
			this.labelDelegateLanguage_.Size = new System.Drawing.Size(55, 13);
			this.labelDelegateLanguage_.TabIndex = 10;
			this.labelDelegateLanguage_.Text = TextIds.LanguageLabelText;
			// 
			// textBoxDelegateLanguage_
			// 
			this.textBoxDelegateLanguage_.Location = new System.Drawing.Point(232, 40);
			this.textBoxDelegateLanguage_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.textBoxDelegateLanguage_.Name = "textBoxDelegateLanguage_";
			this.textBoxDelegateLanguage_.Size = new System.Drawing.Size(81, 20);
			this.textBoxDelegateLanguage_.TabIndex = 11;
			this.textBoxDelegateLanguage_.Tag = "";
			this.textBoxDelegateLanguage_.TextChanged += new System.EventHandler(this.textBoxDelegateLanguage__TextChanged);
			// 
			// textBoxDelegateName_
			// 
			this.textBoxDelegateName_.Location = new System.Drawing.Point(125, 40);
			this.textBoxDelegateName_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.textBoxDelegateName_.Name = "textBoxDelegateName_";
			this.textBoxDelegateName_.Size = new System.Drawing.Size(102, 20);
			this.textBoxDelegateName_.TabIndex = 13;
			this.textBoxDelegateName_.TextChanged += new System.EventHandler(this.textBoxDelegateName__TextChanged);
			// 
			// labelDelegateName_
			// 
			this.labelDelegateName_.AutoSize = true;
			this.labelDelegateName_.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(229)))), ((int)(((byte)(246)))));
			this.labelDelegateName_.Location = new System.Drawing.Point(122, 26);
			this.labelDelegateName_.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelDelegateName_.Name = "labelDelegateName_";
			this.labelDelegateName_.Size = new System.Drawing.Size(35, 13);
			this.labelDelegateName_.TabIndex = 12;
			this.labelDelegateName_.Text = "Name";
			// 
			// pictureBoxTranslationOff_
			// 
			this.pictureBoxTranslationOff_.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(229)))), ((int)(((byte)(246)))));
			this.pictureBoxTranslationOff_.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxTranslationOff_.Image")));
			this.pictureBoxTranslationOff_.Location = new System.Drawing.Point(194, 115);
			this.pictureBoxTranslationOff_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.pictureBoxTranslationOff_.Name = "pictureBoxTranslationOff_";
			this.pictureBoxTranslationOff_.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxTranslationOff_.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxTranslationOff_.TabIndex = 15;
			this.pictureBoxTranslationOff_.TabStop = false;
			this.pictureBoxTranslationOff_.Visible = false;
			// 
			// pictureBoxTranslationOn_
			// 
			this.pictureBoxTranslationOn_.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(229)))), ((int)(((byte)(246)))));
			this.pictureBoxTranslationOn_.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxTranslationOn_.Image")));
			this.pictureBoxTranslationOn_.Location = new System.Drawing.Point(194, 115);
			this.pictureBoxTranslationOn_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.pictureBoxTranslationOn_.Name = "pictureBoxTranslationOn_";
			this.pictureBoxTranslationOn_.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxTranslationOn_.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxTranslationOn_.TabIndex = 16;
			this.pictureBoxTranslationOn_.TabStop = false;
			this.pictureBoxTranslationOn_.Visible = false;
			// 
			// buttonMute_
			// 
			this.buttonMute_.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonMute_.ButtonImage = null;
			this.buttonMute_.ButtonText = "";
			this.buttonMute_.ColorizeWith = System.Drawing.Color.Empty;
			this.buttonMute_.Location = new System.Drawing.Point(250, 134);
			this.buttonMute_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonMute_.Name = "buttonMute_";
			this.buttonMute_.Size = new System.Drawing.Size(55, 25);
			this.buttonMute_.State = ButtonControl.EventTypeButton.NONE;
			this.buttonMute_.Enabled = true;
			this.buttonMute_.TabIndex = 14;
			this.buttonMute_.Tooltip = "";
			this.buttonMute_.Visible = false;
			this.buttonMute_.EventMouse += new ButtonControl.MyMouseEventHandler(this.buttonMute_EventMouse);
			// 
			// toggleCaptionOrInterpretation_
			// 
			this.toggleCaptionOrInterpretation_.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.toggleCaptionOrInterpretation_.ButtonText = "";
			this.toggleCaptionOrInterpretation_.Location = new System.Drawing.Point(158, 134);
			this.toggleCaptionOrInterpretation_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.toggleCaptionOrInterpretation_.Name = "toggleCaptionOrInterpretation_";
			this.toggleCaptionOrInterpretation_.Size = new System.Drawing.Size(79, 22);
			this.toggleCaptionOrInterpretation_.State = ButtonToggleControl.ToggleButton.ToggleState.LeftUp;
			this.toggleCaptionOrInterpretation_.Enabled = true;
			this.toggleCaptionOrInterpretation_.TabIndex = 7;
			this.toggleCaptionOrInterpretation_.Visible = false;
			this.toggleCaptionOrInterpretation_.EventButton += new ButtonToggleControl.MyEventHandler(this.toggleOriginal_EventButton);
			// 
			// buttonPreset3
			// 
			this.buttonPreset3.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonPreset3.ButtonImage = null;
			this.buttonPreset3.ButtonText = "";
			this.buttonPreset3.ColorizeWith = System.Drawing.Color.Empty;
			this.buttonPreset3.Location = new System.Drawing.Point(268, 186);
			this.buttonPreset3.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonPreset3.Name = "buttonPreset3";
			this.buttonPreset3.Size = new System.Drawing.Size(85, 18);
			this.buttonPreset3.State = ButtonControl.EventTypeButton.NONE;
			this.buttonPreset3.Enabled = true;
			this.buttonPreset3.TabIndex = 5;
			this.buttonPreset3.Tooltip = "";
			this.buttonPreset3.Visible = true;
			this.buttonPreset3.EventButton += new ButtonControl.MyEventHandler(this.buttonPreset3_EventButton);
			this.buttonPreset3.EventMouse += new ButtonControl.MyMouseEventHandler(this.buttonPreset3_EventMouse);
			// 
			// buttonPreset2
			// 
			this.buttonPreset2.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonPreset2.ButtonImage = null;
			this.buttonPreset2.ButtonText = "";
			this.buttonPreset2.ColorizeWith = System.Drawing.Color.Empty;
			this.buttonPreset2.Location = new System.Drawing.Point(180, 186);
			this.buttonPreset2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonPreset2.Name = "buttonPreset2";
			this.buttonPreset2.Size = new System.Drawing.Size(85, 18);
			this.buttonPreset2.State = ButtonControl.EventTypeButton.NONE;
			this.buttonPreset2.Enabled = true;
			this.buttonPreset2.TabIndex = 4;
			this.buttonPreset2.Tooltip = "";
			this.buttonPreset2.Visible = true;
			this.buttonPreset2.EventButton += new ButtonControl.MyEventHandler(this.buttonPreset2_EventButton);
			this.buttonPreset2.EventMouse += new ButtonControl.MyMouseEventHandler(this.buttonPreset2_EventMouse);
			// 
			// buttonPreset1
			// 
			this.buttonPreset1.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonPreset1.ButtonImage = null;
			this.buttonPreset1.ButtonText = "";
			this.buttonPreset1.ColorizeWith = System.Drawing.Color.Empty;
			this.buttonPreset1.Location = new System.Drawing.Point(92, 186);
			this.buttonPreset1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonPreset1.Name = "buttonPreset1";
			this.buttonPreset1.Size = new System.Drawing.Size(85, 18);
			this.buttonPreset1.State = ButtonControl.EventTypeButton.NONE;
			this.buttonPreset1.Enabled = true;
			this.buttonPreset1.TabIndex = 3;
			this.buttonPreset1.Tooltip = "";
			this.buttonPreset1.Visible = true;
			this.buttonPreset1.EventButton += new ButtonControl.MyEventHandler(this.buttonPreset1_EventButton);
			this.buttonPreset1.EventMouse += new ButtonControl.MyMouseEventHandler(this.buttonPreset1_EventMouse);
			// 
			// buttonPreset0
			// 
			this.buttonPreset0.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonPreset0.ButtonImage = null;
			this.buttonPreset0.ButtonText = "";
			this.buttonPreset0.ColorizeWith = System.Drawing.Color.Empty;
			this.buttonPreset0.Location = new System.Drawing.Point(5, 186);
			this.buttonPreset0.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonPreset0.Name = "buttonPreset0";
			this.buttonPreset0.Size = new System.Drawing.Size(85, 18);
			this.buttonPreset0.State = ButtonControl.EventTypeButton.NONE;
			this.buttonPreset0.Enabled = true;
			this.buttonPreset0.TabIndex = 2;
			this.buttonPreset0.Tooltip = "";
			this.buttonPreset0.Visible = true;
			this.buttonPreset0.EventButton += new ButtonControl.MyEventHandler(this.buttonPreset0_EventButton);
			this.buttonPreset0.EventMouse += new ButtonControl.MyMouseEventHandler(this.buttonPreset0_EventMouse);
			// 
			// buttonNextInterpreter_
			// 
			this.buttonNextInterpreter_.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonNextInterpreter_.ButtonImage = null;
			this.buttonNextInterpreter_.ButtonText = "";
			this.buttonNextInterpreter_.ColorizeWith = System.Drawing.Color.Empty;
			this.buttonNextInterpreter_.Location = new System.Drawing.Point(46, 92);
			this.buttonNextInterpreter_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonNextInterpreter_.Name = "buttonNextInterpreter_";
			this.buttonNextInterpreter_.Size = new System.Drawing.Size(64, 64);
			this.buttonNextInterpreter_.State = ButtonControl.EventTypeButton.NONE;
			this.buttonNextInterpreter_.Enabled = true;
			this.buttonNextInterpreter_.TabIndex = 1;
			this.buttonNextInterpreter_.Tooltip = "";
			this.buttonNextInterpreter_.Visible = true;
			this.buttonNextInterpreter_.EventButton += new ButtonControl.MyEventHandler(this.buttonNextInterpreter__EventButton);
			// 
			// buttonPrevInterpreter_
			// 
			this.buttonPrevInterpreter_.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonPrevInterpreter_.ButtonImage = null;
			this.buttonPrevInterpreter_.ButtonText = "";
			this.buttonPrevInterpreter_.ColorizeWith = System.Drawing.Color.Empty;
			this.buttonPrevInterpreter_.Location = new System.Drawing.Point(46, 12);
			this.buttonPrevInterpreter_.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonPrevInterpreter_.Name = "buttonPrevInterpreter_";
			this.buttonPrevInterpreter_.Size = new System.Drawing.Size(64, 64);
			this.buttonPrevInterpreter_.State = ButtonControl.EventTypeButton.NONE;
			this.buttonPrevInterpreter_.Enabled = true;
			this.buttonPrevInterpreter_.TabIndex = 0;
			this.buttonPrevInterpreter_.Tooltip = "";
			this.buttonPrevInterpreter_.Visible = true;
			this.buttonPrevInterpreter_.EventButton += new ButtonControl.MyEventHandler(this.buttonPrevInterpreter_EventButton);
			// 
			// labelDelegateState_
			// 
			this.labelDelegateState_.AutoSize = true;
			this.labelDelegateState_.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(229)))), ((int)(((byte)(246)))));
			this.labelDelegateState_.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelDelegateState_.Location = new System.Drawing.Point(225, 0);
			this.labelDelegateState_.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelDelegateState_.Name = "labelDelegateState_";
			this.labelDelegateState_.Size = new System.Drawing.Size(0, 17);
			this.labelDelegateState_.TabIndex = 17;
			// 
			// STSView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.Controls.Add(this.labelDelegateState_);
			this.Controls.Add(this.pictureBoxTranslationOn_);
			this.Controls.Add(this.pictureBoxTranslationOff_);
			this.Controls.Add(this.buttonMute_);
			this.Controls.Add(this.textBoxDelegateName_);
			this.Controls.Add(this.labelDelegateName_);
			this.Controls.Add(this.textBoxDelegateLanguage_);
			this.Controls.Add(this.labelDelegateLanguage_);
			this.Controls.Add(this.labelPresetIdLabel_);
			this.Controls.Add(this.toggleCaptionOrInterpretation_);
			this.Controls.Add(this.labelPresetIdData_);
			this.Controls.Add(this.buttonPreset3);
			this.Controls.Add(this.buttonPreset2);
			this.Controls.Add(this.buttonPreset1);
			this.Controls.Add(this.buttonPreset0);
			this.Controls.Add(this.buttonNextInterpreter_);
			this.Controls.Add(this.buttonPrevInterpreter_);
			this.Name = "STSView";
			this.Size = new System.Drawing.Size(359, 212);
			this.Tag = "";
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTranslationOff_)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTranslationOn_)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion  // buildInterface

		private IStateManager stm_;
		/// <summary>
		/// The current activity state, set only by SetUiElements and read through ActivityState.
		/// </summary>
		private MainState state_;
		private IClassRoom classRoom_;
		private ISession sessionInfo_;	// To subscribe/unsubscribe audio streams.
		private string sessionId_;		// Both for the interpreter and the delegate.
		private Role myRole_;
		/// <summary>
		/// Preset currently routed to; 0 means no interpreter, and routing is then to the local
		/// session.
		/// </summary>
		private int currPresetId_;
		private ISession currPresetSession_;	// The interpreter's session listened to on currPresetId_.

		/// <summary>
		/// True after Monitor has been sent and until Unmonitor is sent; used by MonitorState to
		/// avoid repeated calls.
		/// </summary>
		private bool monitored_;

		// Flags for original button activation.
		private bool delegateListenOriginal_;
		/// <summary>
		/// Set when the toggle or mute button selects the right-hand side, or from the caption
		/// state for a delegate; drives the icons, monitoring and the delegate redirection flag.
		/// </summary>
		private bool redirectedBack_;
		/// <summary>
		/// Users this interpreter has been told about through the redirected-delegates property;
		/// they receive the same mic mute flag as mySession_.
		/// </summary>
		private List<IUser> delegates_;
		private ISession mySession_;		// Session info for him (the delegate).
		private string delegateSessionId_;	// Session id of the delegate shadowing
											//		the interpreter.
		private Timer timer_;				// Timer for press-and-hold on preset buttons.

		// Flag set while a preset button is held.
		private bool presetHeld_;

		private int myPresetId_;			// My own preset id as an interpreter.
		/// <summary>
		/// Indexed by preset button number; 0 stored means the button leads to no preset.
		/// </summary>
		private int[] preset_;				// Stores id of preset pressed on.
		private List<ParticipantEntry> interpreters_;	// List of interpreter's userids and info

		/// holds string resources
		private ResourceManager resman_;

		// Flag indicating if monitoring was requested.
		private bool monitorState_;
		#endregion
	}
}
