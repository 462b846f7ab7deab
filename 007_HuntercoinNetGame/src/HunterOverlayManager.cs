using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Holds one HunterOverlay per hunter name and ages their images about once a second. The lists are
/// guarded by SyncLock, so overlays may be added from other threads.
/// </summary>
public sealed class HunterOverlayManager : Microsoft.Xna.Framework.GameComponent {
    public enum HorizontalAnchor {
        Left,
        Right
    };
    public enum VerticalAnchor {
        Top,
        Bottom
    }
    private MainGame _gameCore;
    private List<HunterOverlay> _broadCastSpeeches;
    private System.TimeSpan _lastCheckTime;

    private readonly object SyncLock = new object();
    public HunterOverlayManager(MainGame g) : base(g) {
        _gameCore = g;
        _lastCheckTime = new System.TimeSpan(0);
        _broadCastSpeeches = new List<HunterOverlay>();
    }

    public override void Initialize() { }

    public void AddOverlay(HuntercoinNetGame.Entity.Hunter h, string base64Image, HunterOverlayManager.HorizontalAnchor anchor, HunterOverlayManager.VerticalAnchor anchor2) {
        if (h == null)
            return;

        lock (SyncLock) {
            // Hunters are matched by FullName, so a second image for the same hunter joins the
            // existing overlay.
            HunterOverlay broadCastSpeech = _broadCastSpeeches.FirstOrDefault(id => h.FullName == id.GetHunterName());
            if (broadCastSpeech == null) {
                broadCastSpeech = new HunterOverlay(h.FullName, _gameCore.MapController.GetMap().GetCell(h.x, h.y));
                _broadCastSpeeches.Add(broadCastSpeech);
            }

            broadCastSpeech.AddImageFromBase64(_gameCore.GraphicsDevice, base64Image, anchor, anchor2);
        }
    }

    public void AddOverlayTexture(HuntercoinNetGame.Entity.Hunter h, Microsoft.Xna.Framework.Graphics.Texture2D v, HunterOverlayManager.HorizontalAnchor anchor, HunterOverlayManager.VerticalAnchor anchor2) {
        if (h == null)
            return;

        lock (SyncLock) {
            HunterOverlay broadCastSpeech = _broadCastSpeeches.FirstOrDefault(id => h.FullName == id.GetHunterName());
            if (broadCastSpeech == null) {
                broadCastSpeech = new HunterOverlay(h.FullName, _gameCore.MapController.GetMap().GetCell(h.x, h.y));
                _broadCastSpeeches.Add(broadCastSpeech);
            }

            broadCastSpeech.AddImage(v, anchor, anchor2);
        }
    }

    protected override void Dispose(bool disposing) {
        lock (SyncLock) {
            foreach (HunterOverlay k in _broadCastSpeeches) {
                k.Dispose();
            }

            _broadCastSpeeches.Clear();
        }
    }

    public override void Update(Microsoft.Xna.Framework.GameTime gameTime) {
        _lastCheckTime += gameTime.ElapsedGameTime;
        // Fading and cleanup run at most once per second of game time, not every frame.
        if (_lastCheckTime.TotalSeconds < 1)
            return;

        lock (SyncLock) {
            // Iterates backwards so RemoveAt does not skip the next entry.
            for (int i = _broadCastSpeeches.Count - 1; i >= 0; i--) {
                HunterOverlay bubble = _broadCastSpeeches[i];

                // An inactive overlay is disposed along with its textures before removal, so
                // textures are not leaked.
                if (!bubble.IsActive()) {
                    bubble.Dispose();
                    _broadCastSpeeches.RemoveAt(i);
                    continue;
                }

                bubble.UpdateImages();
            }
        }

        _lastCheckTime = new System.TimeSpan(0);
    }

    /// <summary>
    /// Overlays whose hunter is gone are only marked inactive; Update removes them on its next
    /// pass.
    /// </summary>
    public void SyncOverlays(HuntercoinNetGame.Entity.ClientGameStatus game) {
        lock (SyncLock) {
            for (int i = _broadCastSpeeches.Count - 1; i >= 0; i--) {
                HunterOverlay bubble = _broadCastSpeeches[i];
                Hunter hunter = game.FindHunter(bubble.GetHunterName());
                if (hunter == null) {
                    // User not found in game because he has left the game, so set to inactive.
                    bubble.SetActive(false);
                    continue;
                }

                bubble.LinkToTile(_gameCore.MapController, game);
            }
        }
    }
    public sealed class HunterOverlay : IDisposable {
        private List<OverlayImage> _broadCastInfo;
        private Cell _tile;
        private string _userName;
        private bool _isActive;

        private readonly object SyncLock = new object();

        /// <summary>
        /// Registers itself with the cell's overlay list at construction, so the cell can draw it.
        /// </summary>
        public HunterOverlay(string userName, Cell t) {
            _broadCastInfo = new List<OverlayImage>();
            SetUserName(userName);
            _tile = t;
            _tile.GetOverlays().Add(this);
            SetActive(true);
        }

        public string GetHunterName() {
            return _userName;
        }

        private void SetUserName(string userName) {
            _userName = userName;
        }

        public bool IsActive() {
            return _isActive;
        }

        public void SetActive(bool value) {
            _isActive = value;
        }

        /// <summary>
        /// Throws if the string is not valid base64 or the bytes are not an image the device can
        /// load. Unlike AddImage, earlier images stay active.
        /// </summary>
        public void AddImageFromBase64(GraphicsDevice graphicsDevice, string base64Image, HorizontalAnchor anchor, VerticalAnchor anchor2) {
            using (MemoryStream textureStream = new MemoryStream(Convert.FromBase64String(base64Image))) {
                _broadCastInfo.Add(new OverlayImage(GetHunterName(), Texture2D.FromStream(graphicsDevice, textureStream), anchor, anchor2));
            }
        }

        /// <summary>
        /// Add new image for broadcast.
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="anchor">Anchor of the image in relation to the users sprite.</param>
        /// <param name="anchor2">Anchor of the image in relation to the users sprite.</param>
        public void AddImage(Microsoft.Xna.Framework.Graphics.Texture2D img, HorizontalAnchor anchor, VerticalAnchor anchor2) {
            lock (SyncLock) {
                // Only the newest image is shown; older ones are switched off and removed on the
                // next UpdateImages.
                if (_broadCastInfo.Count > 0) { // turn off the images added earlier.
                    foreach (OverlayImage inf in _broadCastInfo) {
                        inf.SetActive(false);
                    }
                }
                _broadCastInfo.Add(new OverlayImage(GetHunterName(), img, anchor, anchor2));
            }
        }

        public void LinkToTile(MapComponent mapComponent, ClientGameStatus clientGameStatus) {
            Hunter hunter;

            lock (SyncLock) {
                hunter = clientGameStatus.FindHunter(GetHunterName());

                if (hunter != null) {
                    for (int i = _broadCastInfo.Count - 1; i >= 0; i--) {
                        OverlayImage broadcast = _broadCastInfo[i];
                        // Images older than 30 seconds are switched off here; Fade already does so
                        // after 20, so this only catches images Fade has not yet reached.
                        if (DateTime.Now > broadcast.GetCreatedAt().AddSeconds(30)) {
                            broadcast.SetActive(false);
                        }
                    }
                    // Moves this overlay to the cell at the hunter's current position so the
                    // drawing follows the hunter.
                    Cell cell = mapComponent.GetMap().GetCell(hunter.x, hunter.y);
                    if (cell != _tile) {
                        _tile.GetOverlays().Remove(this);
                        _tile = cell;
                        _tile.GetOverlays().Add(this);
                    }
                } else {
                    foreach (OverlayImage inf in _broadCastInfo) {
                        inf.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Fades each image and disposes those that went inactive; once none are left the overlay
        /// marks itself inactive so the manager drops it.
        /// </summary>
        internal void UpdateImages() {
            for (int i = _broadCastInfo.Count - 1; i >= 0; i--) {
                OverlayImage inf = _broadCastInfo[i];
                inf.Fade();

                if (!inf.IsActive()) {
                    inf.DisposeTexture();
                    _broadCastInfo.RemoveAt(i);
                }
            }

            if (_broadCastInfo.Count == 0) {
                SetActive(false);
            }
        }

        public void DrawImages(GameTime gameTime, SpriteBatch spriteBatch, float scaleSize) {
            lock (SyncLock)
            try {
                if (_broadCastInfo.Count > 0) {
                    // Draws only the first active image in the list.
                    OverlayImage bCastInfo = _broadCastInfo.FirstOrDefault(id => id.IsActive());
                    if (bCastInfo == null)
                        return;

                    Microsoft.Xna.Framework.Vector2 p = _tile.GetPosition(false);
                    // Left anchor moves 6 pixels left of the cell; right anchor aligns the image's
                    // right edge to 54 pixels from the cell's left edge, so a 20-pixel-wide image
                    // sits at X plus 34.
                    if (bCastInfo.GetHorizontalAnchor() == HorizontalAnchor.Left) p.X -= 6f;
                    else p.X = p.X + (54 - bCastInfo.GetTexture().Width);

                    // Top anchor draws 48 pixels below the cell's top; bottom anchor places the
                    // image's bottom edge on the cell's top.
                    if (bCastInfo.GetVerticalAnchor() == VerticalAnchor.Top) p.Y += 48f;
                    else p.Y -= bCastInfo.GetTexture().Height;

                    spriteBatch.Draw(bCastInfo.GetTexture(), p, bCastInfo.GetTint());
                }
            } catch (Exception) {

            }
        }

        public void Dispose() {
            lock (SyncLock) {
                foreach (OverlayImage inf in _broadCastInfo) {
                    inf.DisposeTexture();
                }
                _broadCastInfo.Clear();
            }
        }
    }
    private sealed class OverlayImage {
        private string _userName;
        private DateTime _dateCreated;
        private Microsoft.Xna.Framework.Graphics.Texture2D _texture;
        private HunterOverlayManager.HorizontalAnchor _anchor;
        private HunterOverlayManager.VerticalAnchor _anchor2;
        private Microsoft.Xna.Framework.Color _color;
        private bool _active;

        public OverlayImage(string userName, Microsoft.Xna.Framework.Graphics.Texture2D texture, HunterOverlayManager.HorizontalAnchor anchor, HunterOverlayManager.VerticalAnchor anchor2) {
            SetUserName(userName);
            SetDateCreated(DateTime.Now);
            SetTexture(texture);
            SetAnchor(anchor);
            SetAnchor2(anchor2);
            SetActive(true);
            SetTint(new Microsoft.Xna.Framework.Color(255, 255, 255));
        }

        public string GetHunterName() {
            return _userName;
        }

        private void SetUserName(string userName) {
            _userName = userName;
        }

        public DateTime GetCreatedAt() {
            return _dateCreated;
        }

        private void SetDateCreated(DateTime date) {
            _dateCreated = date;
        }

        public Microsoft.Xna.Framework.Graphics.Texture2D GetTexture() {
            return _texture;
        }

        internal void SetTexture(Microsoft.Xna.Framework.Graphics.Texture2D tex) {
            _texture = tex;
        }

        public HunterOverlayManager.HorizontalAnchor GetHorizontalAnchor() {
            return _anchor;
        }

        private void SetAnchor(HunterOverlayManager.HorizontalAnchor anchor) {
            _anchor = anchor;
        }

        public HunterOverlayManager.VerticalAnchor GetVerticalAnchor() {
            return _anchor2;
        }

        private void SetAnchor2(HunterOverlayManager.VerticalAnchor anchor2) {
            _anchor2 = anchor2;
        }

        public Microsoft.Xna.Framework.Color GetTint() {
            return _color;
        }

        public void SetTint(Microsoft.Xna.Framework.Color color) {
            _color = color;
        }

        public bool IsActive() {
            return _active;
        }

        public void SetActive(bool value) {
            _active = value;
        }

        public void Fade() {
            // Truncated to whole seconds, so the tint changes in steps of 7.
            int totalSecondsPast = (int)(DateTime.Now - GetCreatedAt()).TotalSeconds;

            if (totalSecondsPast > 20) {
                SetActive(false);
            } else {
                // Darkens and fades 7 levels per second: 255 at 0 seconds, 115 at 20; after 20
                // seconds the image is switched off.
                int colorValue = 255 - (7 * totalSecondsPast);
                SetTint(new Microsoft.Xna.Framework.Color(colorValue, colorValue, colorValue, colorValue));
            }
        }

        internal void DisposeTexture() {
            // A label the page left blank was cropped to no texture.
            GetTexture()?.Dispose();
        }
    }
}
