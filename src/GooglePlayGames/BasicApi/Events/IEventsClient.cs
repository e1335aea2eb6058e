using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi.Events
{
	/// <summary>
	/// Events client.
	///
	///
	/// An event represents a player progressing some number of steps toward a pre-defined
	/// in-game goal. For example, "run the tutorial 10 times", or "find all of the Orkney Jars."
	/// 
	/// </summary>
	/// <remarks>
	/// 
	/// This class provides the ability to improve game performance and reduce bandwidth
	/// usage while still displaying coarse-grain user progress. The system will batch
	/// multiple increments together into a single request.
	/// 
	/// The data resulting from these interactions
	/// are viewable by the player in Google Play games across all platforms. Event progress
	/// comes in two parts:
	/// 
	/// <list type="">
	/// <item><description>A non-negative 64-bit "current" value, corresponding to how many steps
	/// this user has made toward a specific goal. Each event will have
	/// a formatter string associated with it when it's created in the Developer
	/// Console and the server will format the current value in a user-readable form with
	/// thousands separators added if needed. There may be one, two, or three digits after
	/// the decimal place depending on how precise the end user needs to be about
	/// the current value.</description></item>
	/// <item><description>A non-negative 64-bit increment value (param stepsToIncrement) that list type="">
	/// <item><description>Events do not have definitions for "success" or "failure," they are simply
	/// meant to keep track of progress toward a specific in-game progress. If you need
	/// a more complex concept you should consider using
	/// <see cref="GooglePlayGames.BasicApi.IAchievement">Achievements</see>
	/// or <see cref="GooglePlayGames.BasicApi.ILeaderboard"></see></description></item>
	/// <item><description>Events are uploaded in a minimum of 3 separate batches per session.</description></item>
	/// <item><description>Events are unordered within a given category with one exception. The last
	/// batch of events uploaded before a user session ends is modified to ensure
	/// that the final event count for that user in that batch is exactly correct. This means
	/// that event counts are eventually consistent within a very small number
	/// of sessions.</description></item>
	/// </list>
	/// 
	/// This interface only exposes calls to Increment an event and to fetch events. Event metadata
	/// is immutable and must be set via the Play Games Developer Console.
	/// <example>
	/// The following code shows how to increment an event by 2 (steps).
	/// <code>
	/// PlayGamesPlatform.Instance.Events.IncrementEvent(GPGSIds.event_sword_killed, 2);
	/// </code>
	/// </example>
	/// 
	/// <example>
	/// The following code shows how to grab metadata, including the current counters for
	/// an event.
	/// <code>
	/// PlayGamesPlatform.Instance.Events.FetchEvent(GPGSIds.event_sword_killed,
	///     (eventRecord) =>
	/// {
	///     Debug.Log("Found event " + eventRecord.EventId + " " + eventRecord.Name);
	/// });
	/// </code>
	/// </example>	 
	/// </remarks>
	public interface IEventsClient
	{
		/// <summary>
		/// Fetches from the events service the event with the given eventId, and
		/// invokes the given callback with the result.
		/// </summary>
		/// <param name="eventId">The ID of the event required.</param>
		/// <param name="callback">The callback to invoke with the event data.
		/// If the data is valid the status will be <see cref="ResponseStatus.Success"/>.</param>
		void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

		/// <summary>
		/// Fetches all events and invokes the given callback with the result.
		/// </summary>
		/// <param name="callback">The callback to invoke with the list of events.
		/// </param>
		void FetchAllEvents(DataSource source,
			Action<ResponseStatus, List<IEvent>> callback);

		/// <summary>
		/// Increments the given event by the specified number of steps.
		/// </summary>
		/// <param name="eventId">The ID of the event to increment.</param>
		/// <param name="stepsToIncrement">The amount by which to increment it.
		/// This must be a non-negative long.</param>
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}
