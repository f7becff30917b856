/*
 * Checks start-up: a table run points input at the run's LordeTraExt folder, creates its four
 * subfolders and leaves TempScene active, and reloading the first scene keeps a single
 * DontDestroyedWhenLoadScene. The assembly attribute stops xUnit running test classes in parallel,
 * so tests that share scenes and singletons never overlap.
 */
using System.IO;
using LordeTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
    [Fact]
    public void FrameworkStartInitialisesInputMakesExtFoldersAndLoadsTempScene()
    {
        string dir = TableRun.Start();

        Assert.True(SingletonClass<InputManager>._Instance.hasUsb);
        // The path is joined with '/' rather than Path.Combine, so the check expects exactly that
        // form.
        Assert.Equal(dir + "/LordeTraExt", SingletonClass<InputManager>._Instance.usbPath);
        foreach (string sub in new[] { "Books", "Timeline", "FlowImage", "SmartTable" })
        {
            Assert.True(Directory.Exists(Path.Combine(dir, "LordeTraExt", sub)), sub);
        }
        Assert.Equal("TempScene", SceneManager.GetActiveScene().name);
        Assert.True(SingletonClass<FrameStateMgr>._Instance.IsTempScene);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FrameworkStart>());
    }

    [Fact]
    public void TheFirstScenesNoticePanelIsKeptOnceWhenThatSceneLoadsAgain()
    {
        TableRun.Start();
        // The first scene's objects again, as loading that scene brings them.
        StandInHost.CreateFromPrefab("Prefabs/DontDestroyedWhenLoadScene", "DontDestroyedWhenLoadScene", null);
        StandInHost.Frames(2);
        TableRun.Send("LoadSceneAsyn", "Book");
        StandInHost.Frames(10);
        // Only one copy survives, although a second was created before the load.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DontDestroyedWhenLoadScene>());
    }
}
