namespace InterpretingControlExample
{
	using System.Windows.Forms;
	using InterpretingControl;
	using STM;
	using STM.Objects;

	/// <summary>
	/// The player's part: the state manager stand-in with a class room, its users and sessions, and
	/// a form with the panel connected to it, the states set as the teacher's console sets them.
	/// </summary>
	public class Lab
	{
		public readonly ClassRoom ClassRoom = new ClassRoom("Room 101");
		public readonly User Me = new User("ellen");
		public readonly User Anna = new User("anna");
		public readonly User Bob = new User("bob");
		public readonly User Dave = new User("dave");
		public readonly StateManager Stm;
		public readonly Form Form = new Form();
		public readonly STSView View = new STSView();

		/// <summary>
		/// Anna interprets into French on channel 1, Bob into German on channel 2; as an interpreter
		/// I am on channel 3, and Dave follows me.
		/// </summary>
		public Lab(Role role)
		{
			this.Stm = new StateManager(this.Me);
			ClassRoom loopback = new ClassRoom("Local Audio Loopback");
			this.Stm.ClassRoomListInterface.Add(loopback);
			this.Stm.ClassRoomListInterface.Add(this.ClassRoom);
			this.Stm.Add(loopback, this.Me);
			foreach (IItem item in new IItem[] { this.Me, this.Anna, this.Bob, this.Dave,
				new Session("class"), new Session("anna-booth"), new Session("bob-booth"), new Session("ellen-booth") })
			{
				this.Stm.Add(this.ClassRoom, item);
			}

			this.Form.Text = "InterpretingControl example: " + role;
			this.Form.AutoSize = true;
			this.Form.Controls.Add(this.View);
			this.Form.Show();
			this.View.SetSTMInterface(this.Stm);

			this.SetState(this.Me, TextIds.StateName, "Ellen", TextIds.StateSessionIdName, "class");
			this.SetState(this.Dave, TextIds.StateName, "Dave");
			this.SetState(this.Anna, TextIds.StateName, "Anna", TextIds.StateRoleName, Role.Interpreter,
				TextIds.StatePresetIdName, 1, TextIds.StateLanguageName, "French",
				TextIds.StateInterpreterSessionIdName, "anna-booth");
			this.SetState(this.Bob, TextIds.StateName, "Bob", TextIds.StateRoleName, Role.Interpreter,
				TextIds.StatePresetIdName, 2, TextIds.StateLanguageName, "German",
				TextIds.StateInterpreterSessionIdName, "bob-booth");
			this.SetState(this.Me, TextIds.StateRoleName, role);
			if (role == Role.Interpreter)
			{
				this.SetState(this.Me, TextIds.StatePresetIdName, 3,
					TextIds.StateInterpreterSessionIdName, "ellen-booth",
					TextIds.StateDelegatesIfRedirectedDuringSessionName, this.Dave);
			}
		}

		/// <summary>
		/// Sets a user's states in the class room: names, each followed by its value.
		/// </summary>
		public void SetState(IUser user, params object[] namesAndValues)
		{
			PropertyBag properties = new PropertyBag();
			for (int i = 0; i < namesAndValues.Length; i += 2)
			{
				properties.Add((string)namesAndValues[i], namesAndValues[i + 1]);
			}
			this.Stm.CommonOperationsInterface.SetState(this.ClassRoom, user, properties);
		}
	}
}
