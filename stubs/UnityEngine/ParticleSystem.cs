// Stands in for UnityEngine.ParticleSystem: no particles; it keeps its play, pause and stop state and its
// settings. A played system runs for its duration in game time (forever when it loops), then counts as stopped.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop;
		public Color startColor = Color.white;
		private bool _played;
		private bool _paused;
		private float _start;
		private float _pausedAt;

		private float Elapsed { get { return _paused ? _pausedAt : Time.time - _start; } }

		public float time
		{
			get
			{
				if (!_played) return 0f;
				float t = Elapsed;
				return loop ? t % duration : Mathf.Min(t, duration);
			}
		}

		public bool isPlaying { get { return _played && !_paused && (loop || Elapsed < duration); } }
		public bool isPaused { get { return _played && _paused; } }
		public bool isStopped { get { return !isPlaying && !isPaused; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (p._paused) p._start = Time.time - p._pausedAt;
				else if (!p.isPlaying) p._start = Time.time;
				p._played = true;
				p._paused = false;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.isPlaying) { p._pausedAt = p.Elapsed; p._paused = true; }
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren)) { p._played = false; p._paused = false; }
		}

		public void Clear() { }
		public void Clear(bool withChildren) { }

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
