/*
 * Loads and stores images for player profiles, groups, academies, organisers and coaches, using an
 * Amazon S3 bucket and plain web URLs, and hands the results back as sprites. The component
 * registers itself as a static instance in Awake and builds the Cognito credentials and the S3
 * client lazily on first use. It also keeps the current player's profile sprite in memory. S3
 * reads go through DownloadS3Image, which can answer from a local file when the id is listed as
 * cached. Otherwise it queues a request, and downloadNextS3Image and DownloadS3ImageAsync work
 * through the queue one item at a time, with each finished download starting the next. Uploads
 * encode a texture to PNG, write it under persistent storage, put it in the bucket and then delete
 * the local copy.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using CommonLib;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using Amazon;

public class ImageHandler : MonoBehaviour {
	/// <summary>
	/// One queued S3 request: the object key, the callback, whether to save the bytes locally after
	/// download, and whether a failure should be reported by calling back with null.
	/// </summary>
	private struct DownloadS3ImageData {
		public string imageURL;
		public ImageDownloadCallback callback;
		public bool saveLocally;
		public bool sendNullCallback;
	}

	public enum OrganiserImage {
		Logo,
		Signature
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null while no component is alive.
	/// </summary>
	private static ImageHandler instance;

	private Sprite myProfilePic;
	/// <summary>
	/// Once true, requests for the current player are answered from myProfilePic, or a default
	/// sprite when it is null, without downloading again.
	/// </summary>
	private bool downloadedMyProfilePic;

	[SerializeField]
	private string identityPoolId;
	[SerializeField]
	private string cognitoIdentityRegion;
	[SerializeField]
	private string s3Region;

	/// <summary>
	/// First-in, first-out queue of pending S3 downloads.
	/// </summary>
	private List<DownloadS3ImageData> downloadableDataList = new List<DownloadS3ImageData>();
	private AmazonS3Client s3Client;
	private AWSCredentials credentials;

	[SerializeField]
	private string S3BucketName;

	/// <summary>
	/// Keeps S3 downloads to one at a time; it is set before the queued download starts and cleared
	/// when it finishes or fails.
	/// </summary>
	private bool isDownloadingS3Image;

	public delegate void ImageDownloadCallback(Sprite sprite);

	public delegate void UploadImageCallback(int profilePicType, Texture2D newImage);

	private void Awake() {
		instance = this;
		initializeAWS();
	}

	private void OnDestroy() {
		instance = null;
	}

	#region Getters

	//-----------------------------------------------
	// Getters
	//-----------------------------------------------
	public static ImageHandler Instance {
		get { return instance; }
	}

	private RegionEndpoint CognitoIdentityRegion {
		get { return RegionEndpoint.GetBySystemName(cognitoIdentityRegion); }
	}

	private RegionEndpoint S3Region {
		get { return RegionEndpoint.GetBySystemName(s3Region); }
	}

	/// <summary>
	/// Built once from the serialized pool id and the region name resolved by
	/// RegionEndpoint.GetBySystemName.
	/// </summary>
	private AWSCredentials Credentials {
		get {
			if (credentials == null) {
				credentials = new CognitoAWSCredentials(identityPoolId, CognitoIdentityRegion);
			}
			return credentials;
		}
	}

	/// <summary>
	/// Created on first access and reused afterwards, sharing the same credentials.
	/// </summary>
	private IAmazonS3 S3Client {
		get {
			if (s3Client == null) {
				s3Client = new AmazonS3Client(Credentials, S3Region);
			}
			return s3Client;
		}
	}

	#endregion Getters

	//-----------------------------------------------
	// External functions
	//-----------------------------------------------
	private void initializeAWS() {
	}

	/// <summary>
	/// The S3 key comes from getFileName, so player 42 gives "ProfilePics/Uploaded/42.png". The
	/// upload runs in the background and the key is returned at once. An upload by the current
	/// player also replaces the in-memory sprite, so the new picture shows without a download.
	/// </summary>
	public string UploadImage(Texture2D picToUpload, long id, bool isGroup) {
		string fileName = getFileName(id, isGroup);

		byte[] bytes = picToUpload.EncodeToPNG();
		string savedFileLocation = saveTemporaryFileLocally(bytes, fileName);

		uploadImageAsync(fileName, savedFileLocation);

		if (id == PlayerInfo.Instance.playerId) {
			myProfilePic = Sprite.Create(picToUpload, new Rect(0, 0, picToUpload.width, picToUpload.height), new Vector2(0, 0));
			downloadedMyProfilePic = true;
		}

		return fileName;
	}

	/// <summary>
	/// Because this is async void, callers cannot await it. Failures are logged, and the temporary
	/// file is deleted whether or not the put succeeded.
	/// </summary>
	private async void uploadImageAsync(string fileName, string fullFileName) {
		FileStream fileStream = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
		PutObjectRequest putObjectRequest = new PutObjectRequest() {
			BucketName = S3BucketName,
			Key = fileName,
			InputStream = fileStream,
			CannedACL = S3CannedACL.Private
		};

		try {
			await S3Client.PutObjectAsync(putObjectRequest);
			Debug.Log($"{fileName} posted to bucket {S3BucketName}");
		} catch(System.Exception e) {
			Debug.LogError($"Exception while posting the result object");
			Debug.LogError($"\n receieved error {e.Message}\n{e.StackTrace}");
		}

		// deleteFile receives the key and rebuilds the same persistent-data path that
		// saveTemporaryFileLocally wrote to.
		deleteFile(fileName);
	}

	private void deleteFile(string fileName) {
		if (File.Exists(Application.persistentDataPath + "/" + fileName)) {
			File.Delete(Application.persistentDataPath + "/" + fileName);
		}
	}

	public void DownloadProfilePic(long playerID, long fbID, int profilePicType, Image destination, bool isBigProfile = false, bool storeMyImage = true) {
		// A placeholder is shown first and is overwritten when a sprite arrives.
		destination.sprite = isBigProfile ? CommonSprites.Instance.SingleProfilePicBig : CommonSprites.Instance.SingleProfilePic;
		DownloadProfilePic(playerID, fbID, profilePicType, (Sprite sprite) => {
			destination.sprite = sprite;
		}, isBigProfile, storeMyImage);
	}

	public void DownloadProfilePic(long playerID, long fbID, int profilePicType, ImageDownloadCallback callback, bool isBigProfile = false, bool storeMyImage = true) {
        if (storeMyImage && playerID == PlayerInfo.Instance.playerId && downloadedMyProfilePic) {
            if (myProfilePic != null) {
                callback?.Invoke(myProfilePic);
            } else {
				callback?.Invoke(isBigProfile ? CommonSprites.Instance.SingleProfilePicBig : CommonSprites.Instance.SingleProfilePic);
			}
			return;
        }

        Sprite imageSprite = null;

        // This is marked before any download completes, so another request for the current player
        // made in the meantime gets the default sprite.
        if (playerID == PlayerInfo.Instance.playerId) {
            downloadedMyProfilePic = true;
        }

        string imageURL = "";

        switch ((PlayerInfo.ProfilePicType)profilePicType) {
            case PlayerInfo.ProfilePicType.FB_PROFILE_PIC:
                // Only Facebook ids above 1000 are fetched; otherwise nothing is downloaded and
                // the default sprite is sent below.
                if (fbID > 1000) {
                    imageURL = "https://graph.facebook.com/" + fbID + "/picture?height=300&width=300";
                    StartCoroutine(DownloadImage(imageURL, (Sprite sprite) => {
                        if (playerID == PlayerInfo.Instance.playerId && storeMyImage) {
                            myProfilePic = sprite;
                        }
                        imageSprite = sprite;
                        callback?.Invoke(sprite);
                    }));
                }
                break;
            case PlayerInfo.ProfilePicType.UPLOADED_PIC:
                // The own uploaded picture skips the local cache and asks for a null callback on
                // failure. That null then triggers a second request for the Validated key, which
                // sends nothing if it also fails.
                if (playerID == PlayerInfo.Instance.playerId) {
                    imageURL = "ProfilePics/Uploaded/" + playerID + ".png";
                    DownloadS3Image(imageURL, (Sprite uploadedSprite) => {
                        if (uploadedSprite == null) {
                            imageURL = "ProfilePics/Validated/" + playerID + ".png";
                            DownloadS3Image(imageURL, (Sprite validatedSprite) => {
                                if (storeMyImage) {
                                    myProfilePic = validatedSprite;
                                }
                                imageSprite = validatedSprite;
                                if (validatedSprite != null) callback?.Invoke(validatedSprite);
                            }, false, false);
                        } else {
                            if (storeMyImage) {
                                myProfilePic = uploadedSprite;
                            }
                            imageSprite = uploadedSprite;
                            callback?.Invoke(uploadedSprite);
                        }
                    }, false, false, true);
                } else {
                    // Other players read the Validated key and save it locally. hasImageCached
                    // also registers the id, so the next request reads the local file.
                    imageURL = "ProfilePics/Validated/" + playerID + ".png";
                    DownloadS3Image(imageURL, (Sprite sprite) => {
                        imageSprite = sprite;
                        callback?.Invoke(sprite);
                    }, true, hasImageCached("ProfilePicCacheList", playerID), false, true);
                }
                break;
            default:
                imageURL = "Avatars/" + profilePicType + ".png";
                DownloadS3Image(imageURL, (Sprite sprite) => {
                    if (playerID == PlayerInfo.Instance.playerId && storeMyImage) {
                        myProfilePic = sprite;
                    }
                    imageSprite = sprite;
                    callback?.Invoke(sprite);
                }, true, hasImageCached("ProfilePicCacheList", playerID), false, true);
                break;
        }

        // This runs right after the downloads are started. imageSprite is only set here when a
        // callback already ran synchronously from a local file, so the callback may run twice.
        // Otherwise the default sprite is sent now and the real one arrives later through the same
        // callback.
        if (imageSprite != null) {
            callback?.Invoke(imageSprite);
        } else {
			callback?.Invoke(isBigProfile ? CommonSprites.Instance.SingleProfilePicBig : CommonSprites.Instance.SingleProfilePic);
		}
	}

	public void DownloadAcademyLogo(ImageDownloadCallback callback, bool saveLocally) {
		int instID = GlobalData.Instance.CurrentInstitutionID;
		// Institution 1 is requested as 0, so both share the key "AcademyLogo/0.png".
		if (instID == 1) {
			instID = 0;
		}
		DownloadAcademyLogo(instID, callback, saveLocally);
	}

	public void DownloadAcademyLogo(int institutionID, ImageDownloadCallback callback, bool saveLocally) {
		string imageURL = "AcademyLogo/" + institutionID + ".png";
		DownloadS3Image(imageURL, callback, saveLocally, hasImageCached("AcademyLogoCacheList", institutionID), false, true);
	}

	/// <summary>
	/// The callback receives the Image component, not the sprite. The cache list is kept per image
	/// type, for example "OrganiserCacheListLogo".
	/// </summary>
	public void DownloadOrganiserImage(int organiserID, OrganiserImage imageType, Image destinationImage, CommonUtils.GenericCallbackWithData callback, bool saveLocally = true) {
		string imageURL = "Organisers/" + organiserID + "/" + imageType + ".png";
		DownloadS3Image(imageURL, (Sprite sprite) => {
			if (destinationImage != null) {
				destinationImage.sprite = sprite;
			}
			callback?.Invoke(destinationImage);
		}, saveLocally, hasImageCached("OrganiserCacheList" + imageType, organiserID), false, true);
	}

	public void DownloadCoachProfile(string coachName, OrganiserImage imageType, ImageDownloadCallback callback, bool saveLocally = true) {
		string imageURL = "Coaches/" + coachName + "/" + imageType + ".png";
		DownloadS3Image(imageURL, callback, saveLocally, hasImageCached("CoachCacheList" + imageType, coachName), false, true);
	}

	public void DownloadGroupPics(long groupID, Image destination) {
		string imageURL = "GroupImages/" + groupID + ".png";
		DownloadS3Image(imageURL, (Sprite sprite) => {
			destination.sprite = sprite;
		}, true, hasImageCached("GroupPicCacheList", groupID), false, true);
	}

	/// <summary>
	/// For a player, both the Uploaded and the Validated keys are removed. Clearing the in-memory
	/// state makes the next request download again.
	/// </summary>
	public void DeleteImage(long id, bool isGroup) {
		string fileName = (isGroup ? "GroupImages/" : "ProfilePics/Uploaded/") + id + ".png";
		deleteImageAsync(fileName);

		if (!isGroup) {
			deleteImageAsync("ProfilePics/Validated/" + id + ".png");
		}

		if (id == PlayerInfo.Instance.playerId) {
			myProfilePic = null;
			downloadedMyProfilePic = false;
		}
	}

	private async void deleteImageAsync(string fileName) {
		DeleteObjectRequest deleteObjectRequest = new DeleteObjectRequest() {
			BucketName = S3BucketName,
			Key = fileName,
		};

		try {
			await S3Client.DeleteObjectAsync(deleteObjectRequest);
			Debug.Log("Deleted Image : " + fileName);
		} catch(System.Exception e) {
			Debug.LogError("Delete Error : " + e.Message + "\n" + e.StackTrace);
		}
	}

	//-----------------------------------------------
	// Internal functions
	//-----------------------------------------------
	private void DownloadS3Image(string imageURL, ImageDownloadCallback callback, bool saveLocally, bool hasCached, bool sendNullCallback = false, bool downloadIfNotExist = false) {
		if (hasCached) {
			Texture2D image = Utilities.GetImageFromLocalFile(imageURL);
			if (image != null) {
				Sprite sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0, 0));
				callback(sprite);
				return;
			} else {
				if (sendNullCallback && callback != null) {
					callback(null);
				}

				if (!downloadIfNotExist) {
					return;
				}
			}
		}

		downloadableDataList.Add(new DownloadS3ImageData() { imageURL = imageURL, callback = callback, saveLocally = saveLocally, sendNullCallback = sendNullCallback });
		StartCoroutine(downloadNextS3Image());
	}

	/// <summary>
	/// Does nothing while a download is in progress or the queue is empty. The flag is set before
	/// the one-frame yield, so a second coroutine started in the same frame exits.
	/// </summary>
	private IEnumerator downloadNextS3Image() {
		if (!isDownloadingS3Image && downloadableDataList.Count > 0) {
			isDownloadingS3Image = true;

			yield return null;

			DownloadS3ImageData data = downloadableDataList[0];
			downloadableDataList.RemoveAt(0);

			DownloadS3ImageAsync(data);
		}
	}

	private async void DownloadS3ImageAsync(DownloadS3ImageData imageData) {
		isDownloadingS3Image = true;

		try {
			GetObjectRequest request = new GetObjectRequest() {
				BucketName = S3BucketName,
				Key = imageData.imageURL
			};

			// The response is read in 16 KB chunks into memory. The 2×2 texture is only a starting
			// size, because LoadImage resizes it to the decoded image.
			using (GetObjectResponse response = await S3Client.GetObjectAsync(request))
			using (Stream responseStream = response.ResponseStream) {
				byte[] buffer = new byte[16 * 1024];
				byte[] data = null;

				using (MemoryStream mem = new MemoryStream()) {
					int read;
					while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
						mem.Write(buffer, 0, read);
					}

                    data = mem.ToArray();
                }

                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));

                imageData.callback?.Invoke(sprite);

                // The bytes are saved under the S3 key only after the callback has run.
                if (imageData.saveLocally) {
                    Utilities.SaveFileLocally(data, imageData.imageURL);
                }

                isDownloadingS3Image = false;
                StartCoroutine(downloadNextS3Image());
            }
		} catch (System.Exception e) {
			// This catches network errors, missing keys and exceptions thrown by the callback. In
			// each case it logs, optionally sends null, frees the slot and moves on to the next
			// queued item.
			Debug.LogError("Download Error : " + e.Message + "\n" + e.StackTrace);
			if (imageData.sendNullCallback && imageData.callback != null) {
				imageData.callback(null);
			}

			isDownloadingS3Image = false;
			StartCoroutine(downloadNextS3Image());
		}
    }

    public IEnumerator DownloadImage(string imageURL, ImageDownloadCallback callback) {
		UnityWebRequest www = UnityWebRequestTexture.GetTexture(imageURL);
		yield return www.SendWebRequest();

		// On a network or HTTP error nothing is called back; only a log entry is written.
		if (www.isNetworkError || www.isHttpError) {
			Debug.LogError("Image Download Error : " + www.error);
		} else {
			Texture2D texture = ((DownloadHandlerTexture)www.downloadHandler).texture;

			// An 8×8 texture is treated as invalid and also produces no callback.
			if (texture.width == 8 && texture.height == 8) {
				Debug.LogError("Image size is 8 pixels");
			} else {
				if (callback != null) {
					try {
						Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
						callback(sprite);
					} catch (System.Exception e) {
						Debug.Log(e.Message);
					}
				}
			}
		}
	}

	private string saveTemporaryFileLocally(byte[] fileData, string fileName) {
		fileName = Application.persistentDataPath + "/" + fileName;
		// Creates the parent directory taken from the text before the last '/'. For example,
		// "ProfilePics/Uploaded/42.png" creates persistentDataPath/ProfilePics/Uploaded.
		Directory.CreateDirectory(fileName.Substring(0, fileName.LastIndexOf("/", System.StringComparison.Ordinal)));

		File.WriteAllBytes(fileName, fileData);

		return fileName;
	}

	private string getFileName(long id, bool isGroup) {
		return (isGroup ? "GroupImages/" : "ProfilePics/Uploaded/") + id + ".png";
	}

	/// <summary>
	/// Reads a comma-separated id list from local storage and returns true if the id is present.
	/// Otherwise it appends the id, stores the list and returns false. For example, "3,7" with id 9
	/// becomes "3,7,9", so the first request downloads and later ones read the local file. The id
	/// is recorded before any download succeeds.
	/// </summary>
	private bool hasImageCached(string localStorageUtilName, object id) {
		string cacheList = LocalStorageUtils.getStringValue(localStorageUtilName);
		string[] ids = cacheList.Split(',');
		int n = ids.Length;
		for (int i = 0; i < n; i++) {
			if (ids[i].Equals("" + id)) {
				return true;
			}
		}

		if (n > 0) {
			cacheList += ",";
		} else {
			cacheList = "";
		}
		cacheList += id;
		LocalStorageUtils.storeLocally(localStorageUtilName, cacheList);

		return false;
	}

	/// <summary>
	/// Resets only the in-memory sprite of the current player; the local cache lists are not
	/// touched.
	/// </summary>
	public void ClearCache() {
		myProfilePic = null;
		downloadedMyProfilePic = false;
	}
}
