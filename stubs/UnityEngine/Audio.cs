// Stand-in for UnityEngine.AudioSource and AudioClip: inert holders, no sound is played.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;

		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;
		public void Play(ulong delay) => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void Stop() => isPlaying = false;
	}
}
