/*
 * Switches scenes through an intermediate loading scene. It opens that scene alone and loads the
 * target additively with activation held back. It then inits or deinits the session through
 * SessionFactory, moves the loading scene's roots into the target, activates the target and
 * unloads the loading scene. Callers learn of completion through IsLoading and LoadingCompleted,
 * since the async void method can't be awaited.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

public class LoadSceneEntity
{
    public bool IsLoading { get; private set; }

    public event Action LoadingCompleted = () => { };

    private const string LoadScene = "Loading";
    private const float ForciblyDetainSeconds = 2f;

    [Inject]
    private SessionEntitiesInitable SessionFactory;

    public async void LoadSceneAsync(string sceneName, bool isNeedInitSession)
    {
        var loadingObjects = default(GameObject[]);

        // A call made during a switch is dropped, not queued; IsLoading clears only at the end of
        // ComletedClose.
        if (IsLoading)
        {
            return;
        }

        IsLoading = true;

        await SceneManager.LoadSceneAsync(LoadScene);

        await Task.Delay(TimeSpan.FromSeconds(1)); // иначе экран дёргается

        var currentScene = SceneManager.GetActiveScene();

        loadingObjects = currentScene.GetRootGameObjects();

        // Очищаем кеш ассетов перед подгрузкой новых
        Resources.UnloadUnusedAssets();

        var async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        async.allowSceneActivation = false;

        await async;

        // The loading scene stays active, so objects created before ComletedClose go into it, and
        // ComletedClose then moves its roots to the target.
        SceneManager.SetActiveScene(currentScene);
        async.allowSceneActivation = true;

        await Task.Delay(TimeSpan.FromSeconds(1)); // иначе экран дёргается

        // With the flag set, an uninited session is inited; with it clear, an inited session is
        // deinited; every other case, including a null SessionFactory, runs ComletedClose at once.
        if (!isNeedInitSession)
        {
            if (SessionFactory?.IsInited ?? false)
            {
                SessionFactory.Deinit(ComletedClose);
            }
            else
            {
                ComletedClose();
            }
        }
        else
        {
            if (!SessionFactory?.IsInited ?? false)
            {
                SessionFactory.Init(ComletedClose);
            }
            else
            {
                ComletedClose();
            }
        }

        async void ComletedClose()
        {
            foreach (var o in loadingObjects)
            {
                UnityEngine.Object.Destroy(o);
            }

            loadingObjects = SceneManager.GetActiveScene().GetRootGameObjects();

            foreach (var o in loadingObjects)
            {
                SceneManager.MoveGameObjectToScene(o, SceneManager.GetSceneByName(sceneName));
            }

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

            var task = SceneManager.UnloadSceneAsync(LoadScene);
            
            // UnloadSceneAsync returns null when the scene can't be unloaded; the await is then
            // skipped and the flag is still cleared.
            if(task != null)
                await task;

            IsLoading = false;

            LoadingCompleted.Invoke();
        }
    }
}
