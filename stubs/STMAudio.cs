// Stand-in for the lab's audio server and player (outside code that commands other machines),
// written from InterpretingControl's calls: each call only updates a table of who listens to which
// session or user, with which properties, and prints one line naming them.
namespace STM
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using NCommon;
	using STM.Enums;
	using STM.Objects;

	/// <summary>
	/// The audio server: routes audio between users and sessions.
	/// </summary>
	public class AudioOperations
	{
		/// <summary>
		/// The routes ("listener -> source", or a session streaming its own audio) with their properties.
		/// </summary>
		public readonly Dictionary<string, PropertyBag> Table = new Dictionary<string, PropertyBag>();

		/// <summary>
		/// The listener hears the source.
		/// </summary>
		public void Monitor(
			IClassRoom classRoom, IItem listener, IItem source, IPropertyBag sourceProperties, IPropertyBag listenerProperties)
		{
			this.Table.Remove(Route(listener, source));
			this.Set("Monitor", Route(listener, source), sourceProperties, listenerProperties);
		}

		/// <summary>
		/// The session streams its own audio.
		/// </summary>
		public void StartAudio(IClassRoom classRoom, ISession session, IPropertyBag properties)
		{
			this.Table.Remove(session.Id);
			this.Set("StartAudio", session.Id, properties);
		}

		public void EndAudio(IClassRoom classRoom, IItem listener, IItem source)
		{
			this.End(Route(listener, source));
		}

		public void EndAudio(IClassRoom classRoom, ISession session)
		{
			this.End(session.Id);
		}

		public void SetProperties(
			IClassRoom classRoom, IItem listener, IItem source, IPropertyBag properties, UtilPropertySetType type)
		{
			this.Set("SetProperties", Route(listener, source), properties);
		}

		public void SetAudioPropertiesUnderSession(
			IClassRoom classRoom, ISession session, IItem user, IPropertyBag properties)
		{
			this.Set("SetAudioPropertiesUnderSession", session.Id + " / " + user.Id, properties);
		}

		private static string Route(IItem listener, IItem source)
		{
			return listener.Id + " -> " + source.Id;
		}

		private void Set(string call, string route, params IPropertyBag[] properties)
		{
			PropertyBag bag;
			if (!this.Table.TryGetValue(route, out bag))
			{
				bag = new PropertyBag();
				this.Table[route] = bag;
			}
			foreach (KeyValuePair<string, object> property in properties.SelectMany(p => p))
			{
				bag[property.Key] = property.Value;
			}
			Console.WriteLine("Audio " + call + " " + route + ": "
				+ string.Join(", ", bag.Select(p => p.Key + "=" + p.Value)));
		}

		private void End(string route)
		{
			if (this.Table.Remove(route))
			{
				Console.WriteLine("Audio EndAudio " + route);
			}
		}
	}

	/// <summary>
	/// The player of the user's machine.
	/// </summary>
	public class PlayerOperations
	{
		/// <summary>
		/// Whether the player lets the user hear the original.
		/// </summary>
		public bool Monitoring { get; private set; }

		public void EventCall(TEventCall call, ref TError status, int parameter)
		{
			this.Monitoring = call == TEventCall.Monitor;
			Console.WriteLine("Player " + call);
		}
	}
}
