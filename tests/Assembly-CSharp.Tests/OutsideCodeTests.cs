using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The first commit's own code going through the outside code: LZMA, SQLite and S3.</summary>
    public class OutsideCodeTests
    {
        [Fact]
        public void UtilitiesCompressStringThenDecompressStringGivesTheTextBack()
        {
            // Utilities is internal to Assembly-CSharp (declared "class Utilities"): reach it by name.
            Type utilities = typeof(SQLConnection).Assembly.GetType("Utilities", true);
            Func<string, string, string> call = (name, value) =>
                (string)utilities.GetMethod(name, BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { value });
            string text = "1. e4 e5 2. Nf3 Nc6 3. Bb5 a6 — Ruy López ♞ " + string.Concat(Enumerable.Repeat("{\"fen\":\"rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1\"}", 20));

            string compressed = call("CompressString", text);

            Assert.NotEqual(text, compressed);
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, call("DecompressString", compressed));
        }

        [Fact]
        public void SQLConnectionStoresAndReadsBackCompletedPuzzlesAndChatGroupsInThePlayersDatabaseFile()
        {
            TestSetup.UseFreshDataFolder();
            PlayerInfo.Instance.playerId = 501;
            try
            {
                // A scene's controller: a new chat group hands its archived chats to BaseController.Instance.
                new GameObject("controller").AddComponent<BaseController>();
                new GameObject("db").AddComponent<SQLConnection>();
                SQLConnection db = SQLConnection.Instance;
                db.OpenConnection(501);

                db.InsertCompletedPuzzle(new PuzzleLink { puzzle = new Puzzle { puzzleId = 77, fen = "8/8/8/8/8/8/8/K6k w - - 0 1" }, status = PuzzlesController.PUZZLE_STATUS_COMPLETED });
                db.InsertCompletedPuzzleList(new List<PuzzleLink>
                {
                    new PuzzleLink { puzzle = new Puzzle { puzzleId = 78 }, status = PuzzlesController.PUZZLE_STATUS_COMPLETED },
                    new PuzzleLink { puzzle = new Puzzle { puzzleId = 79 }, status = PuzzlesController.PUZZLE_STATUS_COMPLETED - 1 },
                });
                db.InsertChatGroup(new ChatGroup
                {
                    groupId = 9, institutionId = 3, groupName = "Club", isSingleUser = false, adminList = new List<long> { 501 },
                    membersList = new List<PlayerChat> { new PlayerChat { playerId = 501, name = "Me" }, new PlayerChat { playerId = 600, name = "Bob" } },
                });

                Action check = () =>
                {
                    List<PuzzleLink> puzzles = db.GetCompletedPuzzles();
                    Assert.Equal(new long[] { 78, 77 }, puzzles.Select(p => p.puzzle.puzzleId).ToArray());
                    Assert.Equal("8/8/8/8/8/8/8/K6k w - - 0 1", puzzles[1].puzzle.fen);
                    Assert.Equal(78, db.GetLatestCompletedPuzzleID());
                    ChatGroup group = db.GetChatGroup(9);
                    Assert.NotNull(group);
                    Assert.Equal("Club", group.groupName);
                    Assert.Equal(new long[] { 501, 600 }, group.membersList.Select(m => m.playerId).ToArray());
                    Assert.Equal(new long[] { 9 }, db.GetChatGroupList(SQLiteConstants.UserGroupType.AllGroups).Select(g => g.groupId).ToArray());
                };
                check();

                db.CloseConnection();
                string file = Path.Combine(Application.persistentDataPath, "ChessEra501.db");
                Assert.True(File.Exists(file));
                Assert.StartsWith("SQLite format 3", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 15));

                db.OpenConnection(501);
                check();
            }
            finally
            {
                StandIn.Reset();
            }
        }

        [Fact]
        public void ImageHandlerUploadsATextureToS3AndDownloadsItBack()
        {
            TestSetup.UseFreshDataFolder();
            string folder = Path.Combine(Path.GetTempPath(), "chessera-s3-" + Guid.NewGuid().ToString("N"));
            using (LocalS3.LocalS3Server server = new LocalS3.LocalS3Server(folder, 0))
            {
                server.Start();
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", server.Endpoint);
                try
                {
                    // As Host/Scenes.cs builds it, with the values the scene file holds.
                    ImageHandler handler = new GameObject("ImageHandler").AddComponent<ImageHandler>();
                    foreach (var field in new[] { ("S3BucketName", "chessera-images"), ("s3Region", "us-east-1"), ("cognitoIdentityRegion", "us-east-1"), ("identityPoolId", "us-east-1:local") })
                    {
                        typeof(ImageHandler).GetField(field.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, field.Item2);
                    }

                    string key = handler.UploadImage(new Texture2D(5, 3), 42, true);

                    string stored = Path.Combine(folder, "chessera-images", key);
                    Assert.Equal("GroupImages/42.png", key);
                    Assert.True(TestSetup.WaitFor(() => File.Exists(stored) && new FileInfo(stored).Length > 0, 20000), "no object at " + stored);

                    Image destination = new GameObject("pic").AddComponent<Image>();
                    handler.DownloadGroupPics(42, destination);
                    Assert.True(TestSetup.WaitFor(() => { StandIn.RunFrame(); return destination.sprite != null; }, 20000), "no sprite downloaded");
                    Assert.Equal(5, destination.sprite.texture.width);
                    Assert.Equal(3, destination.sprite.texture.height);
                    Assert.Equal(File.ReadAllBytes(stored), destination.sprite.texture.EncodeToPNG());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
                    StandIn.Reset();
                }
            }
        }
    }
}
