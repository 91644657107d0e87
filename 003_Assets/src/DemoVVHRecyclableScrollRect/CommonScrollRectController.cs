/*
 * Feeds a recyclable scroll list with generated sample items and runs a timed demo against it. The
 * data source shows only a window of the item list, from startIndex to endIndex; GetItemCount and
 * SetCell both read that window. A coroutine builds the items, then widens the window at the tail
 * and the head, asking the list to refresh after each change, and then scrolls to several
 * positions. Clicking a row stores its data index and redraws nearby rows, and SetCell tints each
 * row by its distance from that row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PolyAndCode.UI;
using UnityEngine;
using Random = System.Random;

namespace DemoVVHRecyclableScrollRect
{
    public class CommonScrollRectController : MonoBehaviour, IRecyclableScrollRectDataSource
    {
        [SerializeField]
        private RecyclableScrollRect _recyclableScrollRect;

        [SerializeField]
        private int sampleSize;

        [SerializeField]
        private bool testVerticalExpandable;

        [SerializeField]
        private bool testHorizontalExpandable;

        /// <summary>
        /// startIndex and endIndex bound the visible window of itemFileDatas. The window starts at
        /// startIndex and stops before endIndex. Every index in that range must exist in the list,
        /// because SetCell reads it directly.
        /// </summary>
        private int startIndex;
        private int endIndex;

        private List<ItemFileData> itemFileDatas = new List<ItemFileData>();
        /// <summary>
        /// Data index of the last clicked row, or -1 before any click; while it is -1, every row
        /// uses color0.
        /// </summary>
        private int clickedIndex = -1;

        /// <summary>
        /// color0 is the default row colour; color1 through color5 tint rows 0 to 4 steps away from
        /// the clicked row.
        /// </summary>
        private Color color0 = new Color(0.9150943f, 0.9150943f, 0.9150943f);
        private Color color1 = new Color(0.9433962f, 0.3337487f, 0.3337487f);

        private Color color2 = new Color(0.945098f, 0.6166499f, 0.3333334f);

        private Color color3 = new Color(0.945098f, 0.9407968f, 0.3333334f);

        private Color color4 = new Color(0.6361411f, 0.945098f, 0.3333334f);

        private Color color5 = new Color(0.3333334f, 0.945098f, 0.945098f);
        
        private void Start()
        {
            // Starting through a coroutine lets the list wait before its data is built.
            StartCoroutine(DelayStart());
        }

        IEnumerator DelayStart()
        {
            yield return new WaitForSeconds(1);
            InitDataSource();

            // The first window is items 195 to 200, capped at the item count. With a sampleSize of
            // 300 it holds 5 items.
            startIndex = Mathf.Min(195, itemFileDatas.Count);
            endIndex = Mathf.Min(200, itemFileDatas.Count);

            yield return new WaitForSeconds(3);

            // Each step widens the window, then tells the list which end grew. With 300 items the
            // count goes 5, 16 (tail), 50 (head), 75 (tail), then 100 (head), ending at items 136
            // to 236.
            endIndex += 11;
            _recyclableScrollRect.RefreshData(RecyclingSystem.AppendMode.TAIL, OnRefreshCompleteCallback);
            yield return new WaitForSeconds(3);

            startIndex -= 34;
            _recyclableScrollRect.RefreshData(RecyclingSystem.AppendMode.HEAD, OnRefreshCompleteCallback);
            yield return new WaitForSeconds(3);

            endIndex += 25;
            _recyclableScrollRect.RefreshData(RecyclingSystem.AppendMode.TAIL, OnRefreshCompleteCallback);
            yield return new WaitForSeconds(3);

            startIndex -= 25;
            _recyclableScrollRect.RefreshData(RecyclingSystem.AppendMode.HEAD, OnRefreshCompleteCallback);
            yield return new WaitForSeconds(3);

            // After the window changes, scrolling runs through several data positions, once with
            // an extra argument of 120 and once with -120.
            _recyclableScrollRect.ScrollToData(0);
            yield return new WaitForSeconds(3);

            _recyclableScrollRect.ScrollToData(15);
            yield return new WaitForSeconds(3);

            _recyclableScrollRect.ScrollToData(30);
            yield return new WaitForSeconds(3);

            _recyclableScrollRect.ScrollToData(30, 120);
            yield return new WaitForSeconds(3);

            _recyclableScrollRect.ScrollToData(30, -120);
        }

        void InitDataSource()
        {
            // Unseeded, so the mix of descriptions changes from run to run.
            Random rnd = new Random(); 
            // Declared outside the loop, so when neither expandable flag is set it stays empty.
            // The description below is empty in that case anyway.
            string descString = "";
            
            for (int i = 0; i < sampleSize; i++)
            {
                if (testVerticalExpandable)
                {
                    // Vertical test: 0 to 3 lines joined by newlines, so row heights vary.
                    switch (rnd.Next(4))
                    {
                        case 0: descString = "";
                            break;
                        case 1: descString = "aaa";
                            break;
                        case 2: descString = "aaa\nbbb";
                            break;
                        case 3: descString = "aaa\nbbb\nccc";
                            break;
                    }
                }
                else if (testHorizontalExpandable)
                {
                    // Horizontal test: 0 to 3 words on one line, so row widths vary.
                    switch (rnd.Next(4))
                    {
                        case 0: descString = "";
                            break;
                        case 1: descString = "aaa";
                            break;
                        case 2: descString = "aaa bbb";
                            break;
                        case 3: descString = "aaa bbb ccc";
                            break;
                    }
                }

                ItemFileData fileData = new ItemFileData()
                {
                    name = "Sample " + i.ToString(),
                    description = testVerticalExpandable||testHorizontalExpandable ? descString : ""
                };
                itemFileDatas.Add(fileData);
            }

            // Calling this a second time reloads the list instead of initializing it again.
            if (_recyclableScrollRect.IsInitialized) _recyclableScrollRect.ReloadData(this, CompleteCallback);
            else _recyclableScrollRect.Initialize(this, CompleteCallback);
        }

        /// <summary>
        /// Logs the recycling state once the list is built. It also registers a state-change
        /// logger, with 5 as its second argument, and removes that logger on the following line.
        /// </summary>
        void CompleteCallback()
        {
            Debug.Log($"[CommonScrollRectController::CompleteCallback] RecyclingState: {_recyclableScrollRect.GetRecyclingState()}");

            _recyclableScrollRect.StartListenRecyclingStateChange((recyclingState) =>
            {
                Debug.Log($"[CommonScrollRectController::OnRecyclingStateChanged] RecyclingState: {recyclingState}");
            }, 5);

            _recyclableScrollRect.StopListenRecyclingStateChange();
        }

        void OnRefreshCompleteCallback()
        {
            Debug.Log("[CommonScrollRectController::OnRefreshCompleteCallback]");
        }

        void OnClickItem(CommonScrollRectCell cell)
        {
            // The cell's Index is relative to the window, so startIndex is added to get the data
            // index that SetCell compares against.
            clickedIndex = cell.Index + startIndex;

            // Resetting a cell asks the list to redraw it, which runs SetCell again with the new
            // clickedIndex. The loops move outward from the clicked row until ResetCell returns
            // false, which is taken as the end of the rows it can reset.
            _recyclableScrollRect.ResetCell(cell.Index);
            for (int i = cell.Index - 1; i >=0; i--)
            {
                bool resetResult = _recyclableScrollRect.ResetCell(i);
                if (resetResult == false) break;
            }
            for (int i = cell.Index + 1; i >= 0; i++)
            {
                bool resetResult = _recyclableScrollRect.ResetCell(i);
                if (resetResult == false) break;
            }
        }


        public int GetItemCount()
        {
            // The list sees only the window, so its indexes run from 0 to this count minus 1.
            return endIndex - startIndex;
        }

        public void SetCell(ICell cell, int index)
        {
            var item = cell as CommonScrollRectCell;
            // Turns the list index into a data index. For example, with startIndex 161, list index
            // 3 is item 164.
            var dataIndex = index + startIndex;

            if (clickedIndex >= 0)
            {
                // Colour is chosen by distance from the clicked item. For example, with
                // clickedIndex 200, item 202 is 2 away and gets color3, and item 206 is 6 away and
                // falls to color0.
                switch (Math.Abs(clickedIndex - dataIndex))
                {
                    case 0:
                        itemFileDatas[dataIndex].background = color1;
                        break;
                    case 1:
                        itemFileDatas[dataIndex].background = color2;
                        break;
                    case 2:
                        itemFileDatas[dataIndex].background = color3;
                        break;
                    case 3:
                        itemFileDatas[dataIndex].background = color4;
                        break;
                    case 4:
                        itemFileDatas[dataIndex].background = color5;
                        break;
                    default:
                        itemFileDatas[dataIndex].background = color0;
                        break;
                }
                
            }
            else
            {
                itemFileDatas[dataIndex].background = color0;
            }
            
            // The colour is saved on the item data before the cell copies it. That way a row keeps
            // its tint after it is recycled and drawn again.
            item.ConfigureCell(itemFileDatas[dataIndex], index, OnClickItem);
        }
    }
}
