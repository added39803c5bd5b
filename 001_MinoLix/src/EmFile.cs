/*
 * Wraps file deletion and overwriting copy so that failures show a user message and are logged
 * instead of thrown, returning true or false.
 */
using System;
using System.IO;
using MinoLix;
using MinoLix.Game.HouseManager;
using MinoLix.Game.ObjectManager.Cupboard;
using MinoLix.HUD;
using MinoLix.RenderSetting;
using MinoLix.Tool;
using UnityEngine;

public class EmFile
{
    public static bool Delete(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (Exception e)
        {
            Sington<UIHelper>.Instance().LogMessage("文件删除出错！", MessageColor.Black);
            // Attributes are logged only when the file still exists; otherwise the log states that
            // it was missing.
            if (File.Exists(path))
            {
                var info = File.GetAttributes(path);
                Debug.LogErrorFormat("File.Delete Error , FileAttributes : {0} \n callback : {1}", info.ToString(), e.StackTrace);
            }
            else
            {
                Debug.LogErrorFormat("File.Delete Error : Not exist \n callback : {0}", e.StackTrace);
            }
            return false;
        }
        return true;
    }


    public static bool Copy(string srcPath, string destPath)
    {
        try
        {
            // The true argument lets an existing destination file be overwritten.
            File.Copy(srcPath, destPath, true);
        }
        catch (Exception e)
        {
            Sington<UIHelper>.Instance().LogMessage("文件拷贝出错！", MessageColor.Black);
            Debug.LogError("File.Copy Error : " + e.Message);
            return false;
        }
        return true;
    }
}
