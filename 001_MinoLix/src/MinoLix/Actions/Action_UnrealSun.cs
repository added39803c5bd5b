/*
 * Records undoable changes to an UnrealSun, with one action for its position and one for its
 * colour, intensity and X angle. Each action takes a snapshot of its values when it is
 * instantiated and another in OnEnd. Execute reports whether the live values have moved past a
 * tolerance from the start snapshot, and Undo and Redo write back the start or end snapshot. OnEnd
 * must run before Redo, or Redo applies the field defaults. Position changes also re-aim the sun
 * at the current floor's centre.
 */
using UnityEngine;
using MinoLix.Game;

namespace MinoLix.Actions
{
    /// <summary>
    /// 人工日光的移动Action
    /// </summary>
    public class UnrealSunMoveAction : ActionBase
    {
        override public void OnInstantiate(object obj, params object[] args)
        {
            // If the argument is not an UnrealSun, m_objMoving stays null, so every later call
            // does nothing and Execute returns false.
            m_objMoving = obj as UnrealSun;
            if (m_objMoving != null)
            {
                // Position is read from the sun's Postion member.
                m_vInitPos = m_objMoving.Postion;
            }
        }

        override public void OnEnd()
        {
            if (m_objMoving != null)
            {
                m_vEndPos = m_objMoving.Postion;
            }
        }
        override public bool Execute()
        {
            if (m_objMoving != null)
            {
                // Example: a drag from (0,0,0) to (0,0,0.00005) stays within 1E-4, so no move is
                // recorded.
                return !CGMath.IsZeroVector(m_objMoving.Postion - m_vInitPos, 1E-4f);
            }
            return false;
        }
        override public void Undo()
        {
            if (m_objMoving != null)
            {
                m_objMoving.Postion = m_vInitPos;
                var floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
                // After the position is changed, the sun is re-aimed at the centre of the current
                // floor's bounds with its current X angle.
                m_objMoving.SetSun(m_objMoving.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center));
            }
        }
        override public void Redo()
        {
            if (m_objMoving != null)
            {
                m_objMoving.Postion = m_vEndPos;
                var floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
                m_objMoving.SetSun(m_objMoving.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center));
            }
        }

        #region Private Parts
        private UnrealSun m_objMoving;
        private Vector3 m_vInitPos = Vector3.zero;
        private Vector3 m_vEndPos = Vector3.zero;
        #endregion
    }

    public class UnSunAttributAction:ActionBase
    {
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Sun = obj as UnrealSun;
            if (m_Sun != null)
            {
                // Execute compares the live sun against these start values, not against the end
                // values.
                m_InitLightColor = m_Sun.SunColor;
                m_InitIntensity = m_Sun.Intensity;
                m_InitAngleX = m_Sun.AngleX;
            }
        }

        public override void OnEnd()
        {
            if (m_Sun != null)
            {
                m_EndLightColor = m_Sun.SunColor;
                m_EndIntensity = m_Sun.Intensity;
                m_EndAngleX = m_Sun.AngleX;
            }
        }

        public override bool Execute()
        {
            if (m_Sun == null)
            {
                return false;
            }
            // Intensity and angle count as changed beyond 0.01; colour is compared with Color's
            // own equality.
            if (!CGMath.IsZeroFloat(m_InitIntensity-m_Sun.Intensity,0.01f) || m_InitLightColor!=m_Sun.SunColor||!CGMath.IsZeroFloat(m_InitAngleX-m_Sun.AngleX,0.01f))
            {
                return true;
            }
            // Example: intensity going from 1.0 to 1.005, with colour and angle unchanged, stays
            // within 0.01, so no change is recorded.
            return false;
        }
        public override void Undo()
        {
            if (m_Sun != null)
            {
                // Colour, intensity and angle are always restored together, even if only one of
                // them changed.
                m_Sun.SunColor= m_InitLightColor;
                m_Sun.Intensity = m_InitIntensity;
                m_Sun.AngleX = m_InitAngleX;
            }
        }

        public override void Redo()
        {
            if(m_Sun!=null)
            {
                // Unlike the move action, Redo makes no SetSun call here; it only does these three
                // property assignments.
                m_Sun.SunColor = m_EndLightColor;
                m_Sun.Intensity = m_EndIntensity;
                m_Sun.AngleX = m_EndAngleX;
            }
        }

        #region private
        private UnityEngine.Color m_InitLightColor = Color.white;
        private float m_InitIntensity = 1f;

        /// <summary>
        /// End values keep these defaults until OnEnd fills them in.
        /// </summary>
        private Color m_EndLightColor = Color.white;
        private float m_EndIntensity = 1f;

        private UnrealSun m_Sun;
        private float m_InitAngleX;
        private float m_EndAngleX;
        #endregion
    }
}
