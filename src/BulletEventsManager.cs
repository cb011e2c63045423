/*
 * Runs a list of bullet events for one flight. Reset copies the list into a working set and
 * re-initializes each event. Update starts events as they become ready and updates the started
 * ones. It then drops finished events from the working set, while the configured list stays intact
 * for the next Reset.
 */
using System.Collections.Generic;

[System.Serializable]
public class BulletEventsManager
{
    public List<BulletEvent> events;

    float m_DeltaTime;
    List<BulletEvent> m_ActiveEvents;

    public void Reset(GoldenBullet bullet)
    {
        m_DeltaTime = 0f;
        m_ActiveEvents = events.GetRange(0, events.Count);

        for (int i = 0; i < m_ActiveEvents.Count; i++)
        {
            m_ActiveEvents[i].Uninitialize();
            // Uninitialize runs first so any effect from a previous flight is released before a
            // new one is taken.
            m_ActiveEvents[i].Initialize(bullet);
        }
    }

    public void Cleanup()
    {
        m_DeltaTime = 0f;
        m_ActiveEvents.Clear();
        m_ActiveEvents = null;

        for (int i = 0; i < events.Count; i++)
        {
            events[i].Uninitialize();
        }
    }

    public void Update()
    {
        m_DeltaTime += UnityEngine.Time.deltaTime;

        for (int i = 0; i < m_ActiveEvents.Count; i++)
        {
            BulletEvent bulletEvent = m_ActiveEvents[i];

            if (!bulletEvent.hasStarted && bulletEvent.IsReadyToStart(m_DeltaTime))
            {
                bulletEvent.Activate();
            }

            if (bulletEvent.hasStarted)
            {
                bulletEvent.Update();
            }
        }

        for(int i=0; i<m_ActiveEvents.Count; i++)
        {
            if (m_ActiveEvents[i].IsFinished())
            {
                m_ActiveEvents.RemoveAt(i);
                i--;
            }
        }
    }
}
