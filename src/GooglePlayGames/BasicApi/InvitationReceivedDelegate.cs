using System;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Invitation received delegate.
	/// Invitations can be sent from multiple sources, this includes both contextual invitations
	/// like those sent from the Turn Based promo bar and through generic, cross game invitations
	/// (such as invites from the Play Games App itself).  In the case that the invitation is specifically
	/// for this game this delegate will be called with the shouldAutoAccept flag set to true.  In the case
	/// that the invitation is for another game entirely, this delegate will be invoked with the shouldAutoAccept
	/// flag set to false.  What you do with the invitation (if you handled it at all) in the shouldAutoAccept == false
	/// case is up to you.  In the case that your user isn't authenticated at the time a call to the Invitation Delegate
	/// is invoked the SDK will store off the invitation briefly (for the lifetime of the process).  The next call 
	/// that causes your game to authenticate the user will then trigger this callback once again.  This is handy for
	/// processing invitations that occur because your game was closed when the invitation arrived.
	/// 
	/// If you register this callback it is highly recommended to do so prior to making any calls to 
	/// Authenticate () as it means we can use power efficient hardware wake ups to trigger this callback instead of
	/// delaying the creation of your process.
	/// </summary>
	/// <param name="invitation">Invite context.</param>
	/// <param name="shouldAutoAccept">If set to <c>true</c> should auto accept.</param>
	public delegate void InvitationReceivedDelegate(Invitation invitation,
		bool shouldAutoAccept);
}
