/*
 * Stores shadow on/off requests for each ShadowType and applies them to House when Tick runs.
 * UpdateShadow keeps the latest command for each type, so a later request replaces an earlier one,
 * and raises m_bUpdateShadow; Tick, under the same lock, applies the Furniture and WinDoor
 * commands marked dirty and lowers the flag. Tick does not reset bDirty, so each time the flag is
 * raised again every stored command is applied again. IsShowShadow gives the last requested state
 * for a type.
 */
using System.Collections.Generic;

namespace MinoLix.Main
{
    /// <summary>
    /// 阴影绘制命令
    /// </summary>
    public struct ShadowCommand
    {
        /// <summary>
        /// 给某个物体类型
        /// </summary>
        public ShadowType eType;
        /// <summary>
        /// 是否显示阴影
        /// </summary>
        public bool bShow;
        /// <summary>
        /// 是否可绘制
        /// </summary>
        public bool bDirty;

        /// <summary>
        /// Commands start dirty, and UpdateShadow sets the flag again anyway.
        /// </summary>
        public ShadowCommand(ShadowType type,bool show)
        {
            this.eType = type;
            this.bShow = show;
            this.bDirty = true;
        }
    }
    /// <summary>
    /// 阴影管理
    /// </summary>
    class ShadowManager : Sington<ShadowManager>
    {
        //可更新的阴影
        private Dictionary<ShadowType, ShadowCommand> m_UpdateCommand = new Dictionary<ShadowType, ShadowCommand>();
        //可绘制的开关
        private bool m_bUpdateShadow = false;

        /// <summary>
        /// 更新阴影
        /// </summary>
        /// <param name="command"></param>
        public void UpdateShadow(ShadowCommand command)
        {
            lock(this)
            {
                // Set here whatever the caller passed, so a stored command is always applied on
                // the next Tick.
                command.bDirty = true;
                this.m_UpdateCommand[command.eType] = command;
                this.m_bUpdateShadow = true;
            }
        }
        /// <summary>
        /// 是否显示阴影
        /// </summary>
        /// <param name="eType"></param>
        /// <returns></returns>
        public bool IsShowShadow(ShadowType eType)
        {
            ShadowCommand command;
            if(m_UpdateCommand.TryGetValue(eType,out command))
            {
                return command.bShow;
            }
            // A type with no stored command counts as showing its shadow.
            return true;
        }

        public void Tick()
        {
            lock (this)
            {
                if (m_bUpdateShadow)
                {
                    ShadowCommand command;
                    // Only Furniture and WinDoor are applied here; commands for other types are
                    // stored and read by IsShowShadow but not applied in Tick.
                    if (this.m_UpdateCommand.TryGetValue(ShadowType.Furniture, out command))
                    {
                        if (command.bDirty)
                        {
                            Game.HouseManager.House.Instance().EnableFurnitureShadow(command.bShow);
                        }
                    }
                    ShadowCommand commandWinDoor;
                    if (this.m_UpdateCommand.TryGetValue(ShadowType.WinDoor, out commandWinDoor))
                    {
                        if (commandWinDoor.bDirty)
                        {
                            Game.HouseManager.House.Instance().EnableWinDoorShadow(commandWinDoor.bShow);
                        }
                    }
                    this.m_bUpdateShadow = false;
                }
            }
        }
    }
}
