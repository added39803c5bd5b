using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;

namespace MinoLix.Editor
{
    /// <summary>
    /// Diagnostics of the 3D scene's load for the console (ThreeDState's TriCount prints them).
    /// </summary>
    public class PeformanceTest
    {
        private static PeformanceTest s_Instance;

        public static PeformanceTest Get()
        {
            if (s_Instance == null)
            {
                s_Instance = new PeformanceTest();
            }
            return s_Instance;
        }

        /// <summary>
        /// Logs how many placed objects each model has in the house (groups' members included),
        /// then the number of models and of objects.
        /// </summary>
        public void GetSpawnObjectInfo()
        {
            Dictionary<string, int> dicCounts = new Dictionary<string, int>();
            List<Object3D> objs = Sington<House>.Instance().GetAllFurnituresIncludeGroup(true);
            foreach (Object3D obj in objs)
            {
                string strPath = obj.GetSpawnInfo().GetAssetPath();
                int nCount;
                dicCounts.TryGetValue(strPath, out nCount);
                dicCounts[strPath] = nCount + 1;
            }
            foreach (KeyValuePair<string, int> pair in dicCounts)
            {
                Sington<UIHelper>.Instance().LogMessage(pair.Key + ": " + pair.Value);
            }
            Sington<UIHelper>.Instance().LogMessage("Model count: " + dicCounts.Count + ", object count: " + objs.Count);
        }
    }
}
