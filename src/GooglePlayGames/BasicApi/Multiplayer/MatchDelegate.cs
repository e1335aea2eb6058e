namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>
	/// Match delegate.
	/// This is the callback you need to implement to be notified of a new Match
	/// The notion of a match is somewhat overloaded in Play Games.  
	/// 
	/// In this case we're talking about a Real Time or Turn Based game between many Play Games Players.
	/// 
	/// Setup for Turn Based Matches is pretty simple in that you can handle everything from within the context
	/// of a single match but with Realtime Matches there's more consideration needed for how those messages 
	/// are getting from room to room.  First of all you'll need to register this delegate at startup time.  Your
	/// game may receive a signal that a new match should be formed from multiple sources and not just from the Play
	/// Games UI, this includes Player Invitations from the Real Time Multiplayer Wait Room, Quick Match
	/// Requests from the Wait Room, and Play Games Friend Finder invitations for existing or nonexistent accounts
	/// 
	/// Regardless of how the match occurs your game will need to separate the logic for talking to users inside these
	/// rooms.  If you created the room you'll want to initialize your view and call ShowWaitingRoomUI () to display
	/// the players to the user.
	/// 
	/// If you're receiving the callback because someone else created the room.  You'll need to determine how you've 
	/// setup the process and call ShowWaitingRoomUI ();
	/// </summary>
	/// <param name="match">Match context.</param>
	/// <param name="shouldAutoLaunch">If set to <c>true</c> should match start.</param>
	public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
