using System.Collections.Generic;
using SDK;
using UnityEngine;
using Zenject;
using Task = System.Threading.Tasks.Task;

public class DialogTrigger : InteractionTriggerView
{
   [SerializeField] private DialogView ViewPrefab;
   [SerializeField] private Transform NpcTextPosition;
   [SerializeField] private Vector2 Offset;
   [SerializeField] private Stat StatStreamerRoom;
   
   [Inject] private PlayerEntity Player;
   [Inject] private InjectedCreatingPrefabsFactory Factory;
   [Inject] private ProfileEntityContainer Container;
   
   private DialogView View;
   private List<StoryLocationDescription.Dialog> Dialog;
   private bool IsInteraction;
   private int CurrentDialogIndex;
   protected override void Start()
   {
       base.Start();

       View = Factory.Instantiate(ViewPrefab, transform);
       View.gameObject.SetActive(false);
       // Input comes from the base class; skip presses are ignored unless a dialog is open.
       Input.OnSkip += OnSkip;
   }

   protected override void OnDestroy()
   {
       base.OnDestroy();
       Input.OnSkip -= OnSkip;
   }

   private void OnSkip()
   {
       if (!IsInteraction)
       {
           return;
       }

       CurrentDialogIndex++;

       if (CurrentDialogIndex >= Dialog.Count)
       {
           EndInteract();
           
           // The zone prompts were hidden during the dialog; they return only if the player is
           // still inside.
           if (IsInZone)
           {
               for (int i = 0; i < ZoneObjects.Count; i++)
               {
                   ZoneObjects[i].SetActive(true);
               }
           }
           return;
       }
        
       SetText(Dialog[CurrentDialogIndex]);
   }

   public void Init(List<StoryLocationDescription.Dialog> dialog)
   {
       Dialog = dialog;
   }

   protected override async void OnInteract()
   {
       if (IsInteraction)
       {
           return;
       }
       
       CurrentDialogIndex = 0;
       SetText(Dialog[0]);
       IsInteraction = true;
       // async void: the caller does not wait, and the zone prompts are hidden only after this 50
       // ms delay.
       await Task.Delay(50);
       for (int i = 0; i < ZoneObjects.Count; i++)
       {
           ZoneObjects[i].SetActive(false);
       }
   }

   private void EndInteract()
   {
       // Set to -1 until the next interaction resets it to 0.
       CurrentDialogIndex = -1;
       View.gameObject.SetActive(false);
       IsInteraction = false;
       // Runs on every zone exit too, whether or not a dialog was open, so leaving also records
       // the key and bumps the stat.
       Container.ChooseEntity.AddLastNoteKey(Dialog[0].Key);
       if (StatStreamerRoom)
       {
           SdkController.StatIncrease(StatStreamerRoom);
       }
   }
   
   protected override void OnExitZone()
   {
       base.OnExitZone();
       
       EndInteract();
   }

   private void SetText(StoryLocationDescription.Dialog dialog)
   {
       if (dialog.IsPlayerSpeak)
       {
           // Player lines sit at the hero's position plus Offset; other lines use the fixed NPC
           // anchor.
           View.transform.position = Player.HeroEntity.Position + Offset;
       }
       else
       {
           View.transform.position = NpcTextPosition.position;
       }
       
       View.gameObject.SetActive(true);
       View.SetText(dialog.Key);
   }
}
