// Stands in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;    // Awake has run
		internal bool m_Running;   // OnEnable has run and OnDisable not since
		internal bool m_Started;   // Start has run

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				EngineHost.UpdateRunning(this);
			}
		}
	}
}
