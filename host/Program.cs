
// Does Unity's part for the game: see README.md.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
