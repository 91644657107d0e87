using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Table
{
    // A table of the room with its seats; Seats[i] is the seat of index i.
    public class Table : MonoBehaviour
    {
        [SerializeField] private TableShape shape = TableShape.Universal;
        [SerializeField] private TableSize size = TableSize.Medium;
        [SerializeField] private TeleportableSeat[] seats = new TeleportableSeat[0];
        [SerializeField] private Renderer[] tableRenderers = new Renderer[0];
        [SerializeField] private Renderer[] seatRenderers = new Renderer[0];
        // where the guide shows up for a user standing near the table, in front of the head
        [SerializeField] private float genieDistance = 0.6f;
        [SerializeField] private float genieHeight = 0.0f;
        [SerializeField] private float nearAreaRadius = 2.5f;

        public TableShape Shape { get { return shape; } }
        public TableSize Size { get { return size; } }
        public TeleportableSeat[] Seats { get { return seats; } }
        public int SeatNumber { get { return (null != seats) ? seats.Length : 0; } }
        public float GenieDistance { get { return genieDistance; } }
        public float GenieHeight { get { return genieHeight; } }

        public bool IsUserAtNearArea
        {
            get
            {
                // Without a head camera the user counts as not near the table.
                if (null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
                {
                    return false;
                }
                Vector3 tempOffset = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - transform.position;
                // Only the horizontal distance counts, so the height of the head never takes the
                // user out of the near area.
                tempOffset.y = 0;
                return tempOffset.magnitude <= nearAreaRadius;
            }
        }

        private void Awake()
        {
            SetupSeats();
        }

        // A table placed by a custom scene, not one of the table prefabs.
        public void ForceSetShapeAndSizeToCustom()
        {
            shape = TableShape.Custom;
            size = TableSize.Custom;
        }

        public void AssignSeats(TeleportableSeat[] inSeats)
        {
            // A null array is stored as empty. Seats passed in here keep the order they were given
            // until SetupSeats runs again.
            seats = inSeats ?? new TeleportableSeat[0];
        }

        // Orders the seats by their index, so that a seat index can be used to find the seat.
        public void SetupSeats()
        {
            if (null == seats)
            {
                seats = new TeleportableSeat[0];
                return;
            }
            seats = Array.FindAll(seats, x => null != x);
            // Null entries are dropped first so the comparer never reads SeatIndex on null.
            // Seats[i] is the seat of index i only when the indexes run 0, 1, 2 with no gap.
            // Array.Sort keeps no fixed order for equal indexes.
            Array.Sort(seats, (a, b) => a.SeatIndex.CompareTo(b.SeatIndex));
        }

        public void SetMaterial(TableMaterials inMaterials)
        {
            if (null == inMaterials)
            {
                return;
            }
            ApplyMaterial(tableRenderers, inMaterials.tableMaterial);
            ApplyMaterial(seatRenderers, inMaterials.seatMaterial);
        }

        private static void ApplyMaterial(Renderer[] inRenderers, Material inMaterial)
        {
            if (null == inRenderers || null == inMaterial)
            {
                return;
            }
            foreach (Renderer tempRenderer in inRenderers)
            {
                if (null != tempRenderer)
                {
                    // sharedMaterial swaps the material asset itself, so no per-renderer copy is
                    // made.
                    tempRenderer.sharedMaterial = inMaterial;
                }
            }
        }
    }
}
