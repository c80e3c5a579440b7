/// <summary>
/// Counts remaining time down to zero by subtracting the app game timer's frame delta on each
/// Update, clamping at zero. Progress and IsFinished both read that remaining time.
/// </summary>
public class Timer
{
    private const float kfMinDuration = 0.001f;
	private float m_fDuration;
    private float m_fOneOverDuration;
    private float m_fTimer;
          
    public Timer()
    { 
        Duration = kfMinDuration; 
    }

    public Timer(float fDuration)
    {
        Duration = fDuration;
        // Starts full. The parameterless constructor leaves remaining time at 0, so that timer
        // reads finished until Reset or SetTimer.
        m_fTimer = Duration;
    } 

    public float Duration {

        get
        {
           return m_fDuration;
        } 
        set
        {
            m_fDuration = value > kfMinDuration ? value : kfMinDuration; 
            // The cached reciprocal lets Progress multiply instead of divide, and the 0.001 floor
            // keeps it finite. With Duration 4 and 1 second left, Progress is 0.75.
            m_fOneOverDuration = 1.0f/m_fDuration;
        }
    }

    
    public float Progress { get{ return 1.0f - (m_fTimer * m_fOneOverDuration); } }
    public float TimeRemaining { get { return m_fTimer; } }

    public void Update()
    {
        m_fTimer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
        
        if(m_fTimer < 0f)
        {
            m_fTimer = 0f;
        }
    }
    
    public bool IsFinished()
    {                            
        return m_fTimer <= 0;
    }
    
    public void Reset()
    {
      m_fTimer = m_fDuration;
    }
    
    public void SetTimer(float fTime)
    {
      // Clamps into 0..Duration: a value above Duration gives Duration, a negative value gives 0.
      if(fTime <= Duration)
      {
          m_fTimer = fTime >= 0 ? fTime : 0;
      }
      else
      {
          m_fTimer = Duration;
      }
    }    
}
