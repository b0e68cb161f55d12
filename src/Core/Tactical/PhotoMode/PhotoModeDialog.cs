/*
 * Shows a captured screenshot and offers ways to share it. init frees the previous sprite and
 * texture, loads the file into new ones, displays it, and registers it with the Steam client when
 * one is logged on. The other methods post the file to a webhook as a multipart upload or open the
 * system file browser with the file selected.
 */
using Steamworks;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Core.Tactical.PhotoMode
{
    // Simple class to show photo and display buttons to share/open screenshot folder
    public class PhotoModeDialog : MonoBehaviour
    {
        private string screenshotFilename = "";
        private Texture2D photoTexture;
        private Sprite photoSprite;
        public Image screenshotUiImage;

        internal void init(string screenShot)
        {
            gameObject.SetActive(true);

            // Destroying the old sprite and texture before replacing them stops repeated photos
            // from leaving unused assets in memory.
            if (photoSprite != null)
            {
                Destroy(photoSprite);
            }

            if (photoTexture != null)
            {
                Destroy(photoTexture);
            }

            screenshotFilename = screenShot;
            // LoadImage replaces the 2x2 size with the decoded image's dimensions.
            photoTexture = new Texture2D(2, 2);
            photoTexture.LoadImage(File.ReadAllBytes(screenShot));
            photoSprite = Sprite.Create(photoTexture, new Rect(0, 0, photoTexture.width, photoTexture.height), Vector2.zero); ;

            screenshotUiImage.sprite = photoSprite;
            ShareToSteam();
        }

        // Publish screenshot to Steam account
        public void ShareToSteam()
        {

            if (SteamClient.IsValid && SteamClient.IsLoggedOn)
            {
                SteamScreenshots.AddScreenshot(screenshotFilename, null, photoTexture.width, photoTexture.height);
            }
        }

        // Publish screenshot to DustFleet public channel
        public async void ShareToDiscord()
        {
            string discordWebHook = "https://discord.com/api/webhooks/YOUR_WEBHOOK_ID/YOUR_WEBHOOK_TOKEN";
            string fullPath = screenshotFilename;

            // Create HTTPClient
            using (var client = new HttpClient())
            {
                // Make multi upload content
                MultipartFormDataContent form = new MultipartFormDataContent();

                // Add the screenshot file to the multipart content
                byte[] fileToWrite = File.ReadAllBytes(fullPath);
                // The bytes go out in a form field named Document with a fixed file name, whatever
                // the local file is called.
                form.Add(new ByteArrayContent(fileToWrite, 0, fileToWrite.Length), "Document", "dust-fleet-photo.png");

                // Upload to webhook
                await client.PostAsync(discordWebHook, form);
            }
        }

        public void OpenFolder()
        {
            // Slashes become backslashes because the /select switch needs a native Windows path.
            Process.Start("explorer.exe", "/select," + screenshotFilename.Replace(@"/", @"\"));
        }
    }
}
