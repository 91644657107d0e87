namespace VRMeeting
{
    /// <summary>
    /// How many other avatars each drawing layer takes: layer 1 drawn in full, layer 2 as full body images, layer 3 as silhouettes
    /// </summary>
    public static class AvatarDynamicConfigure
    {
        /// <summary>
        /// Layer 3 is never changed by ApplyTotalUsers.
        /// </summary>
        public class UserNumberInLayer
        {
            public int layer1 = 3;
            public int layer2 = 3;
            /// <summary>
            /// These defaults equal the Mac layers, for 100 avatars in all.
            /// </summary>
            public int layer3 = 94;

            /// <summary>
            /// The layers follow the number of users in the room (ApplyTotalUsers)
            /// </summary>
            public bool isRefreshedByTotalUsers = false;

            // the layers before ApplyTotalUsers
            private int baseLayer1 = 3;
            private int baseLayer2 = 3;

            /// <summary>
            /// Keeps the base of 3 and 3. Setting layer1 or layer2 directly does not change what
            /// ApplyTotalUsers starts from.
            /// </summary>
            public UserNumberInLayer()
            {
            }

            public UserNumberInLayer(int layer1, int layer2, int layer3, bool isRefreshedByTotalUsers = false)
            {
                this.layer1 = layer1;
                this.layer2 = layer2;
                this.layer3 = layer3;
                this.isRefreshedByTotalUsers = isRefreshedByTotalUsers;
                baseLayer1 = layer1;
                baseLayer2 = layer2;
            }

            /// <summary>
            /// The more users, the fewer avatars drawn in full: one less for every 20 users, at least one
            /// </summary>
            public void ApplyTotalUsers(int totalUsers)
            {
                // Integer division: 45 users gives 3 - 2 = 1, and layer 2 gets 3 + 3 - 1 = 5.
                // Layers 1 and 2 keep the base sum unless layer 1 alone exceeds it.
                layer1 = System.Math.Max(1, baseLayer1 - totalUsers / 20);
                layer2 = System.Math.Max(0, baseLayer1 + baseLayer2 - layer1);
            }
        }

        // Layers on Mac
        public static UserNumberInLayer MACOS_UserNumberInLayer => new UserNumberInLayer(3, 3, 94);

        // Layers on Mac with the low visual quality: one avatar in full, the rest as images
        public static UserNumberInLayer MACOS_LOW_UserNumberInLayer => new UserNumberInLayer(1, 10, 1000);
    }
}
