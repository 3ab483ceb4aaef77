// The host: does the engine's part (scene, frame loop, input, screen). Filled by the start issue.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
