/*
 * Visual for a single drill ray. It shows or hides the ray sprite and its hit flash, toggles the
 * animator's drill flag, and snaps the drill head and dust effect to the nearest 90 degrees toward
 * the drilled point. It mirrors itself like the drill gun when the aim passes vertical. Start
 * records the dust's resting local position, which SetDirection restores before each rotation.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class UnitDrillingView : MonoBehaviour
{
    private const string TriggerKey = "Drill";
    private const string DestroyTriggerKey = "Destroy";
    [SerializeField] private Animator Animator;
    [SerializeField]
    private SpriteRenderer DrillRay;
    [SerializeField] private Transform DrillObject;
    [SerializeField] private Transform DrillFlash;

    [SerializeField] private SpriteRenderer DustObject;

    [SerializeField]
    private AudioClipContext ClipContext;

    private Vector3 StartPosition;

    public Vector2 GunPosition => DrillRay.transform.position;
    
    private void Awake()
    {
        HideRay();
    }

    private void Start()
    {
        transform.localPosition = Vector3.zero;
        StartPosition = DustObject.transform.localPosition;
    }

    public void StartDrilling()
    {
        Animator.SetBool(TriggerKey, true);
    }

    public void DestroyBlock()
    {
        Animator.SetTrigger(DestroyTriggerKey);
    }

    public void SetDirection(Vector3 directionDrilling)
    {
        var direction = directionDrilling - DrillObject.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * 57.29578f; //RAD 2 DEG
        // Snap to quarter turns: step 90, half 45. Example: 130 leaves diff 40, so angle 90; -50
        // leaves diff 40, so angle -90; exactly 45 becomes 0.
        int mod = 360 / 4;
        float diff = angle;
        int half = mod / 2;
        while (diff > half)
        {
            diff -= mod;
        }
        while (diff < -half)
        {
            diff += mod;
        }
        angle -= diff;
        // Dust is reset before RotateAround so that rotations do not pile up across calls.
        DustObject.transform.localRotation = Quaternion.identity;
        DustObject.transform.localPosition = StartPosition;
        DustObject.transform.RotateAround(DrillObject.position, Vector3.forward, angle);
        DrillObject.rotation = Quaternion.Euler(0, 0, angle);
    }

    public void StopDrilling()
    {
        Animator.SetBool(TriggerKey, false);
    }

    /// <summary>
    /// Folds into -90..90 and mirrors x, the same as the drill gun; 120 becomes -60 with scale -1.
    /// </summary>
    public void UpdateGunRotation(float angle)
    {
        if (angle > 90)
        {
            angle -= 180;
            transform.localScale = new Vector3(-1,1,1);
        }
        else if (angle < -90)
        {
            angle += 180;
            transform.localScale = new Vector3(-1, 1, 1); ;
        }
        else
        {
            transform.localScale = Vector3.one;
        }

        transform.right = VectorExt.Rotate(Vector2.right, angle);
    }

    /// <summary>
    /// Showing the ray also starts the drill animation.
    /// </summary>
    public void ShowRay(float distance)
    {
        DrillRay.enabled = true;
        DrillRay.size = new Vector2(distance, DrillRay.size.y);
        StartDrilling();
    }

    public void UpdateFlash(Vector2 point)
    {
        // A point with x at or below -200 hides the flash.
        DrillFlash.gameObject.SetActive(point.x > -200);
        DrillFlash.transform.position = point;
    }

    public void HideRay()
    {
        DrillRay.enabled = false;
        DrillFlash.gameObject.SetActive(false);
        StopDrilling();
    }

    /// <summary>
    /// On enable, the dust sprite is cleared and Rebind returns the animator to its default state.
    /// </summary>
    public void SetState(bool state)
    {
        gameObject.SetActive(state);
        if (state)
        {
            DustObject.sprite = null;
            Animator.Rebind();
        }
    }
}
