/*
 * Shows a letter for NoteKey when the player interacts inside the zone, and adds the key to the
 * profile's last-note list if it is not there yet. Masked colliders entering or leaving toggle the
 * zone flag and prompt object. Input is ignored outside the zone or while the letter view is open.
 * The view is created under this object at Start, and NoteKey must be set before the first
 * interaction.
 */
using System.Linq;
using System.Threading.Tasks;
using Physics;
using UnityEngine;
using Zenject;

public class LetterTrigger : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
{
    [SerializeField] private CollisionTriggerBase Trigger;
    [SerializeField] private LetterUIView ViewPrefab;
    [SerializeField] private LayerMask LayerMask;
    [SerializeField] private GameObject ZoneObject;

    [Inject] private PlayerInputSystemHandler Input;
    [Inject] private InjectedCreatingPrefabsFactory Factory;
    [Inject] private ProfileEntityContainer Container;
    private bool IsInZone;

    private LetterUIView View;

    /// <summary>
    /// Set from code rather than serialized, and read on each interaction.
    /// </summary>
    [System.NonSerialized] public string NoteKey;

    private void Awake()
    {
        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);
    }

    private void Start()
    {
        // The view is created once and reused; only its active state changes.
        View = Factory.Instantiate(ViewPrefab, transform);
        View.gameObject.SetActive(false);
        Input.OnInteract += OnInteract;
        ZoneObject.SetActive(false);
    }

    private async void OnInteract()
    {
        // An open view blocks reopening, so repeated presses do not re-init it.
        if (!IsInZone || View.gameObject.activeSelf)
        {
            return;
        }

        // Zone membership is not checked again after this delay.
        await Task.Delay(100);
        
        View.gameObject.SetActive(true);
        
        View.Init(NoteKey);
        
        // A linear scan with Equals means a key already in the list is never added twice, so
        // rereading a letter leaves the list unchanged.
        bool isNew = true;
        for (int i = 0; i < Container.ChooseEntity.LastNoteKeys.Count; i++)
        {
            if (Container.ChooseEntity.LastNoteKeys[i].Equals(NoteKey))
            {
                isNew = false;
                break;
            }
        }

        if (isNew)
        {
            Container.ChooseEntity.AddLastNoteKey(NoteKey);
        }
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);
        Input.OnInteract -= OnInteract;
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (!LayerMask.Contains(collision.gameObject.layer))
        {
            return;
        }

        // The prompt object is optional in these handlers.
        if (ZoneObject)
        {
            ZoneObject.SetActive(true);
        }
        IsInZone = true;
    }

    public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (!LayerMask.Contains(collision.gameObject.layer))
        {
            return;
        }    
        
        if (ZoneObject)
        {
            ZoneObject.SetActive(false);
        }
        IsInZone = false;
    }
}
