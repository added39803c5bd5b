/*
 * Moves each light on the current floor that faces mostly downward so it sits just under whatever
 * is directly above it. ResetLightsPos picks those lights and a ray start point for each, and
 * GetLightPosition casts one upward ray and turns the hit into a new height, keeping x and z.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MinoLix.Game
{
    class LightsPositionDetection : Sington<LightsPositionDetection>
    {
        public void ResetLightsPos()
        {
            List<EmLight> emLightList = Sington<HouseManager.House>.Instance().GetCurrentFloor().GetAllLights(false);
            for (int i = 0; i < emLightList.Count; i++)
            {
                // A dot product above 0.75 means forward is within about 41 degrees of straight
                // down.
                float isDown = Vector3.Dot(emLightList[i].GetTransform().forward, Vector3.down);
                if (isDown > 0.75f)
                {
                    Vector3 lightpos = emLightList[i].GetPosition();
                    // Starting half a unit lower lets the upward ray also hit surfaces slightly
                    // below the light.
                    Vector3 origin = new Vector3(lightpos.x, lightpos.y - 0.5f, lightpos.z);
                    Vector3 pos = GetLightPosition(origin, lightpos);
                    emLightList[i].SetPosition(pos);
                }
            }
        }


        public Vector3 GetLightPosition(Vector3 origin, Vector3 lightPos)
        {
            Vector3 updatePos = lightPos;

            HitResult hitResult;
            if (HitCheck.HSRaycast(new Ray(origin, Vector3.up), out hitResult, HitCheck.DefaultCheckedLayers))
            {
                Object3D hitObject = hitResult.HitObject3D;
                FlagPolygon hitPoly = hitResult.HitPolyon;
                
                if (hitObject != null)
                {
                    SpawnInfo spawnInfo = hitObject.GetSpawnInfo();

                    if (spawnInfo.GetPlaceType() == PlaceType.DropCeiling)
                    {
                        Vector3 bounds = spawnInfo.GetSize();
                        Vector3 pos = spawnInfo.GetPosition();

                        // Example: spawn y 3 and size y 0.2 give a light height of 2.8.
                        updatePos = new Vector3(updatePos.x, (pos.y - bounds.y), updatePos.z);
                    }
                }
                else if (hitPoly != null)
                {
                    Vector3 point = hitResult.HitInfo.point;

                    // Example: a hit at y 2.5 puts the light at 2.43.
                    updatePos = new Vector3(updatePos.x, (point.y - 0.07f), updatePos.z);
                }
            }

            return updatePos;
        }
    }
}
