using System;
using UnityEngine;

namespace CommonComponent.Multiplayer
{
    [System.Serializable]
    /// <summary>
    /// Pack object base class
    /// </summary>
    public class PackObjectBase : IPackObject
    {
        private string szId = "123";

        public virtual void UnPack(byte[] btArray)
        {
            try
            {
                this.szId = System.Text.Encoding.ASCII.GetString(btArray);
            }
            catch (Exception ex)
            {
                Debug.Log("PackObjectBase:UnPack(), failed.");
                Debug.Log("ex: " + ex.StackTrace.ToString());
            }
        }

        public virtual byte[] PackData()
        {
            return System.Text.Encoding.ASCII.GetBytes(this.szId);
        }
    }
}
