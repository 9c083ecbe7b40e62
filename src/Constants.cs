/// <summary>
/// Gathers the string keys shared across the game for stored settings, profile data and sync
/// timestamps, plus a friend-action enum. Keys ending in "_{0}" are format patterns. Callers fill
/// them with string.Format, for example with a product id, to get a separate key per item.
/// </summary>
public static class Constants {
	/// <summary>
	/// The only mutable member here; it starts empty and is meant to be assigned at runtime.
	/// </summary>
	public static string URLString = string.Empty;

	public const string MissedTurnsPref = "MissedTurnsPref";
	public const string TimeoutTimePref = "TimeoutTimePref";
	public const string EveryplayLink = "EveryplayLink";
	public const string AppleId = "AppleId";
	public const string MusicPref = "MusicPref";
	public const string SFXPref = "SFXPref";
	public const string CommentaryPref = "CommentaryPref";
	public const string OutshotPref = "OutshotPref";
	public const string ShowChatPref = "ShowChatPref";

	public const string LocalUserProfile = "LocalUserProfile";
	public const string BetaVersion = "BetaVersion_{0}";
	/// <summary>
	/// Filled with a product id; the bonus-coin percentage stored under it is read with a default
	/// of 50 when absent.
	/// </summary>
	public const string FreePercentPref = "FreePercentPref_{0}";
	/// <summary>
	/// Filled with a product id; a stored value of 1 marks a coin pack that also removes ads.
	/// </summary>
	public const string AdRemovePref = "AdRemovePref_{0}";
	public const string EmailPref = "EmailPref";
	public const string LiveLock = "LiveLocked_{0}";
	public const string PasswordPref = "PasswordPref";
	public const string AvatarPref = "AvatarPref";
	public const string ShareLink = "ShareLink";
	public const string SmallAvatarPref = "SmallAvatarPref";
	public const string GameNotificationsPref = "GameNotificationsPref";
	public const string TurnNotificationsPref = "TurnNotificationsPref";
	public const string SocialPendingTurns = "SocialPendingTurns";
	public const string DartShop = "DartShop";
	public const string ShopVersion = "ShopVersion";
	public const string ServerVersion = "ServerVersion";
	public const string HourlyCoins = "HourlyCoins";
	public const string AdCoins = "AdCoins";

	public const string LastCollectionPref = "LastCollectionPref";
	public const string NudgeTime = "NudgeTime";
	public const string ProfileModifiedPref = "ProfileModifiedPref";
	public const string ProfileLastSyncPref = "ProfileLastSyncPref";
	/// <summary>
	/// Each stats key below has a matching LastSync key, so the stored data and its sync marker are
	/// kept under separate names.
	/// </summary>
	public const string PlayerGeneralStatsPref = "GeneralStatsPref";
	public const string PlayerGeneralLastSyncStatsPref = "PlayerGeneralLastSyncStatsPref";	
	public const string PlayerX01StatsPref = "PlayerX01StatsPref";
	public const string PlayerX01LastSyncStatsPref = "PlayerX01LastSyncStatsPref";
	public const string PlayerClockStatsPref = "PlayerClockStatsPref";
	public const string PlayerClockLastSyncStatsPref = "PlayerClockLastSyncStatsPref";
	public const string PlayerCricketStatsPref = "PlayerCricketStatsPref";
	public const string PlayerCricketLastSyncStatsPref = "PlayerCricketLastSyncStatsPref";

	public const string OwnedDartsPref = "OwnedDartsPref";
	public const string OwnedDartsLastSyncPref = "OwnedDartsLastSyncPref";

	public const string AIOpponentPref = "AIOpponentProfile";
	public const string AIOpponenLastSyncPref = "AIOpponenLastSyncPref";

	public const string ChatItemsPref = "ChatItemsPref";
	public const string ChatItemsLastSyncPref = "ChatItemsLastSyncPref";

	/// <summary>
	/// Lists the actions that can be taken on a friend entry.
	/// </summary>
	public enum FriendStatus {
		Accept,
		Deny,
		Block,
		Remove
	}
}
