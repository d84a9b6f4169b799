/// <summary>
/// Where a song that earns credit was played: in the game's own player, or outside the game (the
/// device's player, or a listen posted to Facebook). It is not NewMusicPlayerUI.SongSource, which
/// names the music player's library tabs.
/// </summary>
public enum SongSource
{
	kInAppLocal = 0,
	kOutOfAppLocal = 1,
	kOutOfAppFacebook = 2,
}
