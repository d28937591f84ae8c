/*
 * Builds in code the scene contents the game expects. Register fills StandIn.BuildScenes with one
 * builder per build index. Scene 0 holds Scene0Controller with the shared services as its child
 * objects, and each later scene is a single object carrying its controller. Values a scene file
 * would otherwise hold, such as ImageHandler's S3 settings, are written into the components by
 * reflection. Prefabs.Register runs before the list is filled.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The build list, as Unity's Build Settings hold it, and what each scene file would hold: its root objects,
    /// their components and the serialized values that the code does not set itself.
    /// </summary>
    public static class Scenes
    {
        public const string S3_BUCKET = "chessera-images";
        public const string S3_REGION = "us-east-1";

        public static void Register()
        {
            Prefabs.Register();
            // Position in this list is the build index, so BuildPreload must stay first for
            // Program's LoadScene(0).
            StandIn.BuildScenes = new List<Action>
            {
                BuildPreload,
                () => Controller<SplashController>("Splash"),
                () => Controller<LoginController>("Login"),
                () => Controller<LobbyController>("Lobby"),
                () => Controller<ChatController>("Chat"),
                () => Controller<GameTableController>("GameTable"),
                () => Controller<TournamentLobbyController>("TournamentLobby"),
            };
        }

        /// <summary>Scene 0: Scene0Controller, and under it (so they stay with it from scene to scene) the app-wide objects.</summary>
        private static void BuildPreload()
        {
            GameObject root = new GameObject("Scene0");
            root.AddComponent<Scene0Controller>();
            Child<Messages.SocketMessageParser>(root);
            Child<Messages.MessageHandler>(root);
            Child<SQLConnection>(root);
            ImageHandler imageHandler = Child<ImageHandler>(root);
            // Each name must match an ImageHandler field exactly. For a misspelt one, GetField
            // returns null and SetValue throws NullReferenceException.
            SetField(imageHandler, "S3BucketName", S3_BUCKET);
            SetField(imageHandler, "s3Region", S3_REGION);
            SetField(imageHandler, "cognitoIdentityRegion", S3_REGION);
            // Region plus ":local" gives "us-east-1:local".
            SetField(imageHandler, "identityPoolId", S3_REGION + ":local");
            Child<PopupLayer>(root);
            Child<FBConnect>(root);
            Child<Toast>(root);
            Child<ShortcutsLayer>(root);
            Child<CommonSprites>(root);
            Child<PawnSprites>(root);
            Child<AudioObject>(root);
            Child<DisconnectionView>(root);
            // This EventSystem is what EventSystem.current returns when Program's Tick builds its
            // pointer data.
            Child<UnityEngine.EventSystems.EventSystem>(root);
        }

        private static void Controller<T>(string name) where T : Component
        {
            new GameObject(name).AddComponent<T>();
        }

        private static T Child<T>(GameObject parent) where T : Component
        {
            // Each child is named after its component type, so show lists, for example,
            // "MessageHandler" under "Scene0".
            GameObject child = new GameObject(typeof(T).Name);
            // Passing false keeps the new child's default local transform rather than its world
            // position.
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        private static void SetField(object target, string name, object value)
        {
            FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, value);
        }
    }
}
