using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// The bill of quantities of a house: one FloorQuotation per floor that has anything to quote.
    /// </summary>
    public class HouseQuotation
    {
        public List<FloorQuotation> lstFloorQuotation = new List<FloorQuotation>();

        public void AddFloorQuotation(FloorQuotation fq)
        {
            lstFloorQuotation.Add(fq);
        }
    }

    /// <summary>
    /// The quantities of one floor, per room: goods by guid and size, floor and wall tiles by
    /// material guid and tile size. Entries without a room are not quoted.
    /// </summary>
    public class FloorQuotation
    {
        public string strName;
        public Dictionary<Room, RoomQuotation> dictRoomQuotation = new Dictionary<Room, RoomQuotation>();

        public FloorQuotation(string name)
        {
            strName = name;
        }

        private RoomQuotation GetRoomQuotation(Room rm)
        {
            RoomQuotation rq;
            if (!dictRoomQuotation.TryGetValue(rm, out rq))
            {
                rq = new RoomQuotation();
                dictRoomQuotation[rm] = rq;
            }
            return rq;
        }

        /// <summary>
        /// Counts one piece of the goods guid of size vSize in rm.
        /// </summary>
        public void AddFurniture(Room rm, string guid, Vector3 vSize)
        {
            if (rm == null)
            {
                return;
            }
            List<FurnitureQuotation> lst = GetRoomQuotation(rm).lstFurniture;
            FurnitureQuotation fq = lst.Find(item => item.guid == guid && item.vSize == vSize);
            if (fq == null)
            {
                fq = new FurnitureQuotation();
                fq.guid = guid;
                fq.vSize = vSize;
                lst.Add(fq);
            }
            fq.count++;
        }

        /// <summary>
        /// Adds fAcreage of floor material guid laid in tiles of vSize in rm.
        /// </summary>
        public void AddFloorTileQuotation(Room rm, string guid, float fAcreage, Vector2 vSize)
        {
            if (rm != null)
            {
                AddTile(GetRoomQuotation(rm).lstFloorTile, guid, fAcreage, vSize);
            }
        }

        /// <summary>
        /// Adds fAcreage of wall material guid laid in tiles of vSize in rm.
        /// </summary>
        public void AddWallTileQuotation(Room rm, string guid, float fAcreage, Vector2 vSize)
        {
            if (rm != null)
            {
                AddTile(GetRoomQuotation(rm).lstWallTile, guid, fAcreage, vSize);
            }
        }

        private static void AddTile(List<TileQuotation> lst, string guid, float fAcreage, Vector2 vSize)
        {
            TileQuotation tq = lst.Find(item => item.guid == guid && item.vSize == vSize);
            if (tq == null)
            {
                tq = new TileQuotation();
                tq.guid = guid;
                tq.vSize = vSize;
                lst.Add(tq);
            }
            tq.fTileAcreage += fAcreage;
        }
    }

    /// <summary>
    /// The quantities of one room.
    /// </summary>
    public class RoomQuotation
    {
        public List<FurnitureQuotation> lstFurniture = new List<FurnitureQuotation>();
        public List<TileQuotation> lstFloorTile = new List<TileQuotation>();
        public List<TileQuotation> lstWallTile = new List<TileQuotation>();
    }
}
