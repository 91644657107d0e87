/*
 * A keyed cache in which each value carries its own expiry time in Unix seconds. Writes set the
 * expiry to now plus a per-call lifetime, or DefaultExpiredTime when that lifetime is 0. GetItem
 * returns a value only while now is before its expiry and removes the item once it has expired.
 * Expired entries are otherwise left in place: Count, GetKeyList and Exists still see them, and
 * ToList skips them without deleting them. Add, replace, remove, existence checks and ToList take
 * m_objLock; Clear, Count and GetKeyList do not.
 */
using System;
using System.Collections.Generic;


using UnityEngine;



namespace CommonComponent

{
    public class GenericDataBuffer<TKey,TValue>
    {

        public class DataItem

        {

            private TValue objData;



            public DataItem(TValue val)

            {

                objData = val;

            }



            public TValue Data

            {

                get { return objData; }

                set { objData = value; }

            }



            /// <summary>
            /// Unix time in seconds after which the item counts as expired; the check is strict, so
            /// an item set to expire at 1,000,060 is last returned at 1,000,059.
            /// </summary>
            public long ExpiredTimestamp { get; set; }

        }



        protected Dictionary<TKey, GenericDataBuffer<TKey, TValue>.DataItem> m_dataBuf;

        protected object m_objLock = new object();

        /// <summary>
        /// 36000 seconds is 10 hours.
        /// </summary>
        protected uint m_DefaultExpired = 36000; // by seconds



        public uint DefaultExpiredTime { get { return m_DefaultExpired; } set { m_DefaultExpired = value; } }

                

        public GenericDataBuffer()

        {

            m_dataBuf = new Dictionary<TKey, GenericDataBuffer<TKey, TValue>.DataItem>();

        }



        public TValue GetItem(TKey key)

        {

            // Absent keys and expired items both yield default(TValue), so a stored default value
            // cannot be told apart from a miss.
            if (!Exists(key)) return default(TValue);



            GenericDataBuffer<TKey, TValue>.DataItem tmpItem = m_dataBuf[key];



            // check timeout

            int nNowTimestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            // The expiry must be strictly later than now; otherwise the entry is removed on this
            // read.
            if (tmpItem.ExpiredTimestamp > nNowTimestamp)

                return tmpItem.Data;

            else

                RemoveItem(key);



            return default(TValue);

        }



        public bool AddItem(TKey key, TValue val, uint setExpireTime = 0)

        {

            bool bRet = true;

            uint nExpired = 0;

            lock (m_objLock)

            {

                // Duplicate keys are refused, and the stored value and its expiry are left
                // untouched.
                if (m_dataBuf.ContainsKey(key))

                {

                    bRet = false;

                    Debug.Log("[AddItem] item exists.");

                    return bRet;

                }



                DataItem tmpDataItem = new DataItem(val);



                // set expired time

                int nNowTimestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

                // For example, now = 1,000,000 with setExpireTime = 60 gives an expiry of
                // 1,000,060, and setExpireTime = 0 gives 1,036,000 with the default lifetime.
                nExpired = (setExpireTime == 0) ? m_DefaultExpired : setExpireTime;



                tmpDataItem.ExpiredTimestamp = nNowTimestamp + nExpired;



                try

                {

                    m_dataBuf.Add(key, tmpDataItem);

                }

                catch

                {

                    bRet = false;

                    Debug.LogError("[AddItem] have expection.");

                }

            }

            return bRet;

        }



        public bool AddOrReplaceItem(TKey key, TValue val, uint setExpireTime = 0)

        {

            bool bRet = true;

            uint nExpired = 0;



            // The time is read before taking the lock, so the lifetime counts from the call rather
            // than from when the lock is obtained.
            int nNowTimestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            nExpired = (setExpireTime == 0) ? m_DefaultExpired : setExpireTime;



            lock (m_objLock)

            {

                if (m_dataBuf.ContainsKey(key))

                {

                    Debug.Log("[AddorReplace] item exist");

                    // The existing DataItem is updated in place and its lifetime restarts from
                    // now.
                    DataItem tmpDataItem = m_dataBuf[key];

                    tmpDataItem.Data = val;

                    tmpDataItem.ExpiredTimestamp = nNowTimestamp + nExpired;

                    m_dataBuf[key] = tmpDataItem;

                }

                else

                {

                    DataItem tmpDataItem = new DataItem(val);

                    tmpDataItem.ExpiredTimestamp = nNowTimestamp + nExpired;



                    try

                    {

                        m_dataBuf.Add(key, tmpDataItem);

                    }

                    catch

                    {

                        bRet = false;

                        Debug.LogError("[AddOrReplace] have expection.");

                    }

                }

            }

            return bRet;

        }



        public bool RemoveItem(TKey key)

        {

            // Starts true, so removing an absent key also reports success.
            bool bRet = true;



            lock (m_objLock)

            {

                if (m_dataBuf.ContainsKey(key))

                {

                    // Clears the value held by the item before the entry is removed.
                    m_dataBuf[key].Data = default(TValue);

                    bRet = m_dataBuf.Remove(key);

                }

            }

            return bRet;

        }



        public bool Exists(TKey key)

        {

            bool bRet = true;



            lock (m_objLock)

            {

                bRet = m_dataBuf.ContainsKey(key);

            }

            return bRet;

        }



        public void Clear()

        {

            m_dataBuf.Clear();

        }



        public int Count()

        {

            return m_dataBuf.Count;

        }



        /// <summary>

        /// use to saving, remember to removing expired item.

        /// </summary>

        /// <returns></returns>

        public List<KeyValuePair<TKey, TValue>> ToList()

        {

            List<KeyValuePair<TKey, TValue>> tmpList = new List<KeyValuePair<TKey, TValue>>();



            // Iterates a copy of the keys rather than the dictionary itself.
            List<TKey> tmpKeyList = new List<TKey>(m_dataBuf.Keys);



            lock (m_objLock)

            {

                int nNowTimestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

                foreach(TKey keyItem in tmpKeyList)

                {

                    GenericDataBuffer<TKey, TValue>.DataItem tmpItem = m_dataBuf[keyItem];

                    if (tmpItem.ExpiredTimestamp > nNowTimestamp)

                    {

                        KeyValuePair<TKey, TValue> pairItem = new KeyValuePair<TKey, TValue>(keyItem, tmpItem.Data);

                        tmpList.Add(pairItem);

                    }

                }

            }

            return tmpList;

        }



        public List<TKey> GetKeyList()

        {

            // Returns a snapshot copy that includes expired keys; later changes to the buffer do
            // not affect it.
            List<TKey> tmpKeyList = new List<TKey>(m_dataBuf.Keys);

            return tmpKeyList;

        }

    }

}
