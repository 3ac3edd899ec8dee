/*
 * Moves this object down to a fixed height and back up through a three-state machine.
 * ActivateFoomp picks Active or Deactivate. Each frame, Update eases the object toward the lowered
 * or resting position and moves on to the next state when the timer or blend factor runs out,
 * ending in Idle, where the object stays still.
 */
using UnityEngine;

public class Foomper : MonoBehaviour
{
    public enum States
    {
        Active,
        Deactivate,
        Idle
    }

    public static Foomper Instance;

    public float FoompTimeOut;
    private States _currentState;
    private float _foompRate;
    private float _foompTimeOut;
    private Transform _vacuum;
    private Vector3 _vacuumIdle;
    private Vector3 _vacuumActive;

    void Awake()
    {
        Instance = this;

        // Starts in Deactivate before the positions are set; this works because Update, which
        // reads them, only runs after Awake.
        ActivateFoomp(false);

        _vacuumIdle = transform.position;
        _vacuumActive = new Vector3(_vacuumIdle.x, -1.5f, _vacuumIdle.z);
        _vacuum = transform;
    }

    protected void Update()
    {
        switch (_currentState)
        {
            case States.Active:
                _foompTimeOut -= Time.deltaTime;
                _foompRate += Time.deltaTime * 1f;   // the magic number 1f is the speed at which the vacuum_mouth goes down
                
                // Lerping from the current position with a growing factor gives an ease-out: the
                // object closes most of the gap early and lands exactly on the target once the
                // factor reaches 1, one second after the state began.
                _vacuum.position = Vector3.Lerp(_vacuum.position, _vacuumActive, _foompRate);
                
                // Active lasts FoompTimeOut seconds; with 2, the object starts back up after 2 s.
                if (_foompTimeOut <= 0)
                {
                    SetState(States.Deactivate);
                }
                
                break;
            case States.Deactivate:
                _foompRate += Time.deltaTime * 1f;   // the magic number 1f is the speed at which the vacuum_mouth goes up
                
                _vacuum.position = Vector3.Lerp(_vacuum.position, _vacuumIdle, _foompRate);
                if (_foompRate >= 1)
                {
                    SetState(States.Idle);
                }
                break;
            default:
                break;
        }
    }

    // MANAGE STATES
    private void SetState(States newState)
    {
        _currentState = newState;
        OnStateChange(_currentState);
    }

    /// <summary>
    /// Resets the timer and blend factor on entry; Idle keeps whatever values were left.
    /// </summary>
    private void OnStateChange(States _currentState)
    {
        switch (_currentState)
        {
            case States.Active:
                _foompTimeOut = FoompTimeOut;
                _foompRate = 0;
                break;
            case States.Deactivate:
                _foompTimeOut = 0;
                _foompRate = 0;
                break;
            default:
                break;
        }
    }

    // SETTER AND GETTER
    public void ActivateFoomp(bool activate)
    {
        if (activate == true)
        {
            SetState(States.Active);
        }
        else
        {
            SetState(States.Deactivate);
        }
    }

    public States GetCurrentState()
    {
        return _currentState;
    }
}
