// Stand-in for the lab's state manager (STM, outside code), written from InterpretingControl's
// calls: class rooms, their users and sessions, and each user's state properties, kept in memory.
// Setting or removing a state calls the handlers hooked on its name, at once, on the caller's thread.
namespace STM.Enums
{
	/// <summary>
	/// What happened to a state, a user or a session.
	/// </summary>
	public enum StateOperation
	{
		Add,
		Remove,
		Refresh
	}

	/// <summary>
	/// Where audio properties are set.
	/// </summary>
	public enum UtilPropertySetType
	{
		ServerClient
	}
}

namespace STM.Objects
{
	using System.Collections.Generic;

	/// <summary>
	/// A user or a session: what states and audio are set on.
	/// </summary>
	public interface IItem
	{
		string Id { get; }
	}

	/// <summary>
	/// A user's states; Value is the one last set or removed.
	/// </summary>
	public interface IStateList
	{
		object Value { get; }

		object GetProperty(string name);
	}

	public interface IUser : IItem
	{
		IStateList StateListInterface { get; }
	}

	public interface ISession : IItem
	{
		string SessionId { get; }
	}

	public interface IClassRoom
	{
		string Name { get; }

		UserList UserListInterface { get; }

		SessionList SessionListInterface { get; }
	}

	public interface IPropertyBag : IDictionary<string, object>
	{
		bool VisibleToAll { get; set; }
	}

	/// <summary>
	/// Property names with their values.
	/// </summary>
	public class PropertyBag : Dictionary<string, object>, IPropertyBag
	{
		public bool VisibleToAll { get; set; }

		public void SetProperty(string name, object value)
		{
			this[name] = value;
		}
	}

	public class StateList : IStateList
	{
		private readonly Dictionary<string, object> values_ = new Dictionary<string, object>();

		public object Value { get; private set; }

		public object GetProperty(string name)
		{
			object value;
			return this.values_.TryGetValue(name, out value) ? value : null;
		}

		internal void Set(string name, object value)
		{
			this.values_[name] = value;
			this.Value = value;
		}

		internal bool Remove(string name)
		{
			this.Value = this.GetProperty(name);
			return this.values_.Remove(name);
		}
	}

	public class User : IUser
	{
		private readonly StateList states_ = new StateList();

		public User(string id)
		{
			this.Id = id;
		}

		public string Id { get; private set; }

		public IStateList StateListInterface
		{
			get { return this.states_; }
		}
	}

	public class Session : ISession
	{
		public Session(string sessionId)
		{
			this.SessionId = sessionId;
		}

		public string SessionId { get; private set; }

		public string Id
		{
			get { return this.SessionId; }
		}
	}

	public class UserList : List<IUser>
	{
		/// <summary>
		/// The class room's record of a user, or null when he is not in it.
		/// </summary>
		public IUser GetUserInterface(IUser user)
		{
			return this.Contains(user) ? user : null;
		}
	}

	public class SessionList : List<ISession>
	{
		public ISession GetSessionInterface(int index)
		{
			return this[index];
		}
	}

	public class ClassRoom : IClassRoom
	{
		public ClassRoom(string name)
		{
			this.Name = name;
			this.UserListInterface = new UserList();
			this.SessionListInterface = new SessionList();
		}

		public string Name { get; private set; }

		public UserList UserListInterface { get; private set; }

		public SessionList SessionListInterface { get; private set; }
	}

	public class ClassRoomList : List<IClassRoom>
	{
		public IClassRoom GetClassRoomInterface(int index)
		{
			return this[index];
		}

		public IClassRoom GetClassRoomInterface(string name)
		{
			return this.Find(classRoom => classRoom.Name == name);
		}
	}
}

namespace STM.Events
{
	using System.Collections.Generic;
	using STM.Enums;
	using STM.Objects;

	public delegate void STMClassRoomSessionChanged(IClassRoom classRoom, ISession session, StateOperation op);

	public delegate void STMSessionUserChanged(IClassRoom classRoom, ISession session, IUser user, StateOperation op);

	public delegate void STMClassRoomChanged(IClassRoom classRoom, StateOperation op);

	public delegate void STMClassRoomUserChanged(IClassRoom classRoom, IUser user, StateOperation op);

	public delegate void STMUserPropertyChanged(
		IClassRoom classRoom, IUser user, string name, IStateList stateList, StateOperation op);

	/// <summary>
	/// The state manager's events, and the handlers hooked on each state property name.
	/// </summary>
	public class StateManagerEvents
	{
		private readonly Dictionary<string, STMUserPropertyChanged> properties_
			= new Dictionary<string, STMUserPropertyChanged>();

		public event STMClassRoomSessionChanged eventClassRoomSessionChanged;

		public event STMClassRoomUserChanged eventClassRoomUserChanged;

#pragma warning disable 67 // hooked by the panel; nothing in the stand-in changes sessions' users or rooms
		public event STMSessionUserChanged eventSessionUserChanged;

		public event STMClassRoomChanged eventClassRoomChanged;
#pragma warning restore 67

		public void HookProperty(string name, STMUserPropertyChanged handler)
		{
			STMUserPropertyChanged handlers;
			this.properties_.TryGetValue(name, out handlers);
			this.properties_[name] = handlers + handler;
		}

		public void UnhookProperty(string name, STMUserPropertyChanged handler)
		{
			STMUserPropertyChanged handlers;
			if (this.properties_.TryGetValue(name, out handlers))
			{
				this.properties_[name] = handlers - handler;
			}
		}

		internal void RaiseProperty(IClassRoom classRoom, IUser user, string name, IStateList stateList, StateOperation op)
		{
			STMUserPropertyChanged handlers;
			if (this.properties_.TryGetValue(name, out handlers) && handlers != null)
			{
				handlers(classRoom, user, name, stateList, op);
			}
		}

		internal void RaiseItemChanged(IClassRoom classRoom, IItem item, StateOperation op)
		{
			if (item is IUser)
			{
				this.eventClassRoomUserChanged?.Invoke(classRoom, (IUser)item, op);
			}
			else
			{
				this.eventClassRoomSessionChanged?.Invoke(classRoom, (ISession)item, op);
			}
		}
	}
}

namespace STM
{
	using System.Collections;
	using System.Collections.Generic;
	using STM.Enums;
	using STM.Events;
	using STM.Objects;

	public interface IStateManager
	{
		void WhoAmI(ref IUser user);

		ClassRoomList ClassRoomListInterface { get; }

		StateManagerEvents Events { get; }

		CommonOperations CommonOperationsInterface { get; }

		AudioOperations AudioOperationsInterface { get; }

		PlayerOperations PlayerOperationsInterface { get; }
	}

	/// <summary>
	/// The state manager of one user's machine, in memory.
	/// </summary>
	public class StateManager : IStateManager
	{
		private readonly IUser me_;

		public StateManager(IUser me)
		{
			this.me_ = me;
			this.ClassRoomListInterface = new ClassRoomList();
			this.Events = new StateManagerEvents();
			this.CommonOperationsInterface = new CommonOperations(this.Events);
			this.AudioOperationsInterface = new AudioOperations();
			this.PlayerOperationsInterface = new PlayerOperations();
		}

		public ClassRoomList ClassRoomListInterface { get; private set; }

		public StateManagerEvents Events { get; private set; }

		public CommonOperations CommonOperationsInterface { get; private set; }

		public AudioOperations AudioOperationsInterface { get; private set; }

		public PlayerOperations PlayerOperationsInterface { get; private set; }

		public void WhoAmI(ref IUser user)
		{
			user = this.me_;
		}

		/// <summary>
		/// A user or a session joins a class room.
		/// </summary>
		public void Add(IClassRoom classRoom, IItem item)
		{
			ListOf(classRoom, item).Add(item);
			this.Events.RaiseItemChanged(classRoom, item, StateOperation.Add);
		}

		/// <summary>
		/// A user or a session leaves a class room.
		/// </summary>
		public void Remove(IClassRoom classRoom, IItem item)
		{
			ListOf(classRoom, item).Remove(item);
			this.Events.RaiseItemChanged(classRoom, item, StateOperation.Remove);
		}

		private static IList ListOf(IClassRoom classRoom, IItem item)
		{
			return item is IUser ? (IList)classRoom.UserListInterface : classRoom.SessionListInterface;
		}
	}

	/// <summary>
	/// Sets and removes users' states.
	/// </summary>
	public class CommonOperations
	{
		private readonly StateManagerEvents events_;

		public CommonOperations(StateManagerEvents events)
		{
			this.events_ = events;
		}

		public void SetState(IClassRoom classRoom, IItem item, IPropertyBag properties)
		{
			IUser user = (IUser)item;
			StateList states = (StateList)user.StateListInterface;
			foreach (KeyValuePair<string, object> property in properties)
			{
				states.Set(property.Key, property.Value);
				this.events_.RaiseProperty(classRoom, user, property.Key, states, StateOperation.Add);
			}
		}

		public void RemoveState(IClassRoom classRoom, IItem item, IPropertyBag properties)
		{
			IUser user = (IUser)item;
			StateList states = (StateList)user.StateListInterface;
			foreach (string name in properties.Keys)
			{
				if (states.Remove(name))
				{
					this.events_.RaiseProperty(classRoom, user, name, states, StateOperation.Remove);
				}
			}
		}
	}
}
