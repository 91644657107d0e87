/*
 * Gives each manager type T a singleton resolved on first use. The first read looks for the object
 * tagged Manager and uses a T on it or its children, or adds one there; if there is no such
 * object, it creates a new object named after T.
 */
namespace CommonComponent
{
    using System;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class ManagerComponent<T> : MonoBehaviour where T : Component
    {
        private static T m_instance;
        public static T Instance
        {
            get
            {
                // Unity's null comparison also treats a destroyed component as null, so a
                // destroyed instance is resolved again on the next read.
                if (null == m_instance)
                {
                    //기존에 매니저가 있으면 들고온다.
                    GameObject manager = GameObject.FindGameObjectWithTag("Manager");
                    if (null != manager)
                    {
                        m_instance = manager.GetComponentInChildren<T>();
                        if (null == m_instance)
                        {
                            m_instance = manager.AddComponent<T>();
                        }

                        return m_instance;
                    }

                    //게임 오브젝트를 만든다.
                    manager = new GameObject(typeof(T).Name);
                    if (null != manager)
                    {
                        m_instance = manager.AddComponent<T>();
                    }
                    else
                    {
                        throw new Exception("Create game object failed while using singleton of " + typeof(T).Name);
                    }
                }

                return m_instance;
            }
        }
    }
}
