using System.Diagnostics;
using System.Threading;
using MinoLix.DatabaseOption;
using MinoLix.Game;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>A material of the server's library, loaded as the wall-face and floor tools load it.</summary>
    [Collection("Network")]
    public class AssetTests
    {
        /// <summary>Runs the coroutines in the player's frames.</summary>
        private class Host : MonoBehaviour
        {
        }

        [Fact]
        public void ServedMaterialAssetLoadsAsAMaterial()
        {
            Sington<DatabaseHelper>.Instance().InitDatabase();
            // Downloaded afresh from the server, not from an earlier run's copy.
            System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "Resources", "A58F7261-F482-B76E-50F6-F2A5ACBECC62.asset"));
            EmMaterial mat = new EmMaterial("A58F7261-F482-B76E-50F6-F2A5ACBECC62");
            GameObject host = UnityEngine.StandIn.Player.CreateSceneObject("MaterialLoader");
            host.AddComponent<Host>().StartCoroutine(mat.AsyncLoad());
            Stopwatch watch = Stopwatch.StartNew();
            while (mat.CurrentState < EmMaterial.LoadState.Loaded && watch.ElapsedMilliseconds < 20000)
            {
                UnityEngine.StandIn.Player.RunFrame();
                Thread.Sleep(10);
            }
            Object.Destroy(host);

            Assert.Equal(EmMaterial.LoadState.Loaded, mat.CurrentState);
            Assert.NotEqual(EmMaterial.LOADING_MATERIAL, mat.material);
        }
    }
}
