/*
 * Builds notification event args from a notification's "data" JSON. Both public overloads go
 * through CreateEventArgsBase, which creates ARG, fills it with JsonUtility.FromJsonOverwrite and
 * then awaits an optional extra step. The FriendGraphSession overload uses that step to fetch user
 * status and head icons for a users-list notification before returning it.
 */
using System;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace FriendGraph
{
    internal static class NotificationEventArgsFactory
    {
        internal delegate UniTask CustomOperation<S, ARG>(S session, ARG Args)
             where S : IUserSession where ARG : INotificationEventArgsBase, new();

        internal static async UniTask<ARG> CreateEventArgs<S, ARG>(S session, string dataStr)
            where S : IUserSession where ARG : INotificationEventArgsBase, new()
        {
            return await CreateEventArgsBase<S, ARG>(session, dataStr);
        }

        internal static async UniTask<Model.UsersListNotificationEventArgs> CreateEventArgs(FriendGraphSession session, string dataStr)
        {
            return await CreateEventArgsBase(session, dataStr,
            async (FriendGraphSession s, Model.UsersListNotificationEventArgs arg) =>
            {
                // Uses the outer session rather than s; CreateEventArgsBase passes the same
                // session into the callback, so both refer to one object.
                await session.Requester.FillUsersStatusHeadIcon(session, arg);
            });
        }

        private static async UniTask<ARG> CreateEventArgsBase<S, ARG>(S session, string dataStr, CustomOperation<S, ARG> customTask = null)
           where S : IUserSession where ARG : INotificationEventArgsBase, new()
        {
            ARG Args = new ARG();
            // FromJsonOverwrite sets only the fields present in the JSON; the others keep the
            // values from new ARG().
            JsonUtility.FromJsonOverwrite(dataStr, Args);
            if (customTask != null)
            {
                await customTask(session, Args);
            }
            return Args;
        }
    }
}
