// Stand-in for the XNA Framework 3.1 gamer services: nobody is signed in and the game is in trial
// mode unless test code says otherwise; the storage selector completes at once, its callback next frame.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent { public GamerServicesComponent(Game game) : base(game) { } }

    public static class Guide
    {
        static bool isTrialMode = true;
        public static bool IsVisible { get { return false; } }

        // Only test code (InternalsVisibleTo) can end the trial.
        public static bool IsTrialMode { get { return isTrialMode; } internal set { isTrialMode = value; } }
        public static void ShowMarketplace(PlayerIndex player) { Host.Print("marketplace for " + player); }

        // The callback runs at the start of the next frame, before Update.
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state);
            if (callback != null) Host.GuideCallbacks.Add(delegate { callback(result); });
            return result;
        }

        // The one device; its root folder is XNA_STORAGE_ROOT when set, else <user home>/.xna-storage.
        public static Storage.StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".xna-storage");
            System.IO.Directory.CreateDirectory(root);
            return new Storage.StorageDevice(root);
        }
    }

    public class Gamer
    {
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();
        string gamertag;
        internal Gamer(string gamertag) { this.gamertag = gamertag; }
        public string Gamertag { get { return gamertag; } }
        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
    }

    public class GamerPrivileges
    {
        bool allowPurchaseContent;
        internal GamerPrivileges(bool allowPurchaseContent) { this.allowPurchaseContent = allowPurchaseContent; }
        public bool AllowPurchaseContent { get { return allowPurchaseContent; } }
    }

    public class SignedInGamer : Gamer
    {
        bool isSignedInToLive;
        GamerPrivileges privileges;
        // For tests only: nothing public signs anyone in.
        internal SignedInGamer(string gamertag, bool isSignedInToLive, bool allowPurchaseContent) : base(gamertag)
        {
            this.isSignedInToLive = isSignedInToLive;
            privileges = new GamerPrivileges(allowPurchaseContent);
        }
        public bool IsSignedInToLive { get { return isSignedInToLive; } }
        public GamerPrivileges Privileges { get { return privileges; } }
    }

    public class SignedInGamerCollection
    {
        SignedInGamer[] gamers = new SignedInGamer[4];
        internal SignedInGamerCollection() { }
        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } internal set { gamers[(int)index] = value; } }
    }
}
