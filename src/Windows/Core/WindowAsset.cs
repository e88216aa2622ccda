/*
 * Asset that pairs a window's string ID with its Window reference; it is created from the
 * Plugins/Windows asset menu and read through get-only properties.
 */
using UnityEngine;



namespace Windows.Core

{

    [CreateAssetMenu(menuName = "Plugins/Windows/" + nameof(WindowAsset), fileName = nameof(WindowAsset))]

    public class WindowAsset : ScriptableObject

    {

        [SerializeField] private string id;

        [SerializeField] private Window window;



        public string ID

        {

            get

            {

                return id;

            }

        }



        public Window Window

        {

            get

            {

                return window;

            }

        }

    }

}
