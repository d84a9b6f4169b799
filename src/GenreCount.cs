/// <summary>
/// Pairs a genre string with an integer count, both set by the constructor.
/// </summary>
public struct GenreCount {
	public string genre;
	public int count;
	
	public GenreCount(string genre, int count){
		this.genre = genre;
		this.count = count;
	}
}
