/*
 * Opens the configured window once a profile entity has been chosen, and closes all earlier
 * windows first. With OnlyStart set, the check runs only in Start; otherwise it runs each time the
 * object is enabled.
 */
using UnityEngine;

using Windows.Core;

using Zenject;



public class SuchProfileWindowOpen : MonoBehaviour

{

    [SerializeField] private WindowAsset NextWindow;

    [SerializeField] private bool OnlyStart;

    [SerializeField] private bool IsClosePrev;



    [Inject] private ProfileEntityContainer Container;



    private void OnEnable()

    {

        if (OnlyStart)

            return;

        TryOpenWindow();

    }



    private void Start()

    {

        if (!OnlyStart)

            return;



        TryOpenWindow();

    }



    private void TryOpenWindow()

    {

        if (Container.ChooseEntity != null)

        {

            WindowsAggregator.DisableAllPrevWindows();

            WindowsAggregator.SetWindow(NextWindow.ID,

                IsClosePrev);

        }

    }

}
