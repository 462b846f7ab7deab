/*
 * Keeps at most one picture overlay per hunter, matched by FullName, and tracks each overlay by
 * attaching it to the map cell where that hunter stands. AddOverlay and AddOverlayTexture find or
 * create the overlay and queue an image on it. SyncOverlays moves each overlay to its hunter's
 * current cell, or marks it inactive once the hunter is gone from the game status. Update runs
 * about once per second: it fades each image, drops images that have faded out, and disposes
 * overlays that no longer have an image. The cell's draw pass calls DrawImages, which draws only
 * the first active image. One lock guards the overlay list, because these calls may come from
 * other threads than Update.
 */
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Mithril.Core.EventAggregator;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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
    /// <summary>
    /// Walked backwards in Update and SyncOverlays so that RemoveAt does not skip the next entry.
    /// </summary>
    private List<HunterOverlay> _overlays;
    /// <summary>
    /// Game time gathered since the last sweep; Update resets it to zero after each sweep, so
    /// sweeps happen at most about once per second of game time.
    /// </summary>
    private System.TimeSpan _lastCheckTime;

    private readonly object SyncLock = new object();
    public HunterOverlayManager(MainGame g) : base(g) {
        _gameCore = g;
        _lastCheckTime = new System.TimeSpan(0);
        _overlays = new List<HunterOverlay>();
    }

    public override void Initialize() { }

    public void AddOverlay(HuntercoinNetGame.Entity.Hunter h, string base64Image, HunterOverlayManager.HorizontalAnchor horizontalAnchor, HunterOverlayManager.VerticalAnchor verticalAnchor) {
        if (h == null)
            return;

        lock (SyncLock) {
            HunterOverlay overlay = _overlays.FirstOrDefault(existing => h.FullName == existing.GetHunterName());
            if (overlay == null) {
                // The new overlay adds itself to this cell's overlay list, so it is drawn at once,
                // before any SyncOverlays call.
                overlay = new HunterOverlay(h.FullName, _gameCore.MapController.GetMap().GetCell(h.x, h.y));
                _overlays.Add(overlay);
            }

            // The base64 text is decoded and loaded into a GPU texture through the game's graphics
            // device; a second call for the same hunter adds another image to the same overlay.
            overlay.AddImageFromBase64(_gameCore.GraphicsDevice, base64Image, horizontalAnchor, verticalAnchor);
        }
    }

    public void AddOverlayTexture(HuntercoinNetGame.Entity.Hunter h, Microsoft.Xna.Framework.Graphics.Texture2D texture, HunterOverlayManager.HorizontalAnchor horizontalAnchor, HunterOverlayManager.VerticalAnchor verticalAnchor) {
        if (h == null)
            return;

        lock (SyncLock) {
            HunterOverlay overlay = _overlays.FirstOrDefault(existing => h.FullName == existing.GetHunterName());
            if (overlay == null) {
                overlay = new HunterOverlay(h.FullName, _gameCore.MapController.GetMap().GetCell(h.x, h.y));
                _overlays.Add(overlay);
            }

            // Goes through AddImage, which turns off the hunter's earlier images so that only this
            // one stays drawable.
            overlay.AddImage(texture, horizontalAnchor, verticalAnchor);
        }
    }

    /// <summary>
    /// Disposes every overlay's textures and clears the list under the lock, so an Update sweep
    /// cannot run against half-disposed overlays.
    /// </summary>
    protected override void Dispose(bool disposing) {
        lock (SyncLock) {
            foreach (HunterOverlay overlay in _overlays) {
                overlay.Dispose();
            }

            _overlays.Clear();
        }
    }

    public override void Update(Microsoft.Xna.Framework.GameTime gameTime) {
        _lastCheckTime += gameTime.ElapsedGameTime;
        // With about 16 ms frames, some 60 frames pass before the sweep below runs.
        if (_lastCheckTime.TotalSeconds < 1)
            return;

        lock (SyncLock) {
            for (int i = _overlays.Count - 1; i >= 0; i--) {
                HunterOverlay bubble = _overlays[i];

                // An overlay is inactive when its hunter has left (SyncOverlays) or when its last
                // image has been removed (UpdateImages); both cases free its textures here.
                if (!bubble.IsActive()) {
                    bubble.Dispose();
                    _overlays.RemoveAt(i);
                    continue;
                }

                bubble.UpdateImages();
            }
        }

        _lastCheckTime = new System.TimeSpan(0);
    }

    /// <summary>
    /// Marking an overlay inactive here only flags it; its textures are freed and it leaves the
    /// list on the next Update sweep.
    /// </summary>
    public void SyncOverlays(HuntercoinNetGame.Entity.ClientGameStatus game) {
        lock (SyncLock) {
            for (int i = _overlays.Count - 1; i >= 0; i--) {
                HunterOverlay bubble = _overlays[i];
                Hunter hunter = game.FindHunter(bubble.GetHunterName());
                if (hunter == null) {
                    // User not found in game because he has left the game, so set to inactive.
                    bubble.SetActive(false);
                    continue;
                }

                // LinkToTile looks up the hunter again by name and also ages out images older than
                // 30 seconds.
                bubble.LinkToTile(_gameCore.MapController, game);
            }
        }
    }
    /// <summary>
    /// Holds one hunter's queue of images, with the cell it is currently attached to; the cell's
    /// overlay list refers back to it, so moving it between cells has to keep both sides in step.
    /// </summary>
    public sealed class HunterOverlay : IDisposable {
        private List<OverlayImage> _images;
        private Cell _tile;
        private string _hunterName;
        /// <summary>
        /// Cleared by the manager when the hunter leaves, or by UpdateImages once no image is left.
        /// </summary>
        private bool _isActive;

        private readonly object SyncLock = new object();

        public HunterOverlay(string hunterName, Cell cell) {
            _images = new List<OverlayImage>();
            SetHunterName(hunterName);
            _tile = cell;
            // Registers with the cell at once, so every overlay that is built is in exactly one
            // cell's list.
            _tile.GetOverlays().Add(this);
            SetActive(true);
        }

        public string GetHunterName() {
            return _hunterName;
        }

        private void SetHunterName(string hunterName) {
            _hunterName = hunterName;
        }

        public bool IsActive() {
            return _isActive;
        }

        public void SetActive(bool value) {
            _isActive = value;
        }

        public void AddImageFromBase64(GraphicsDevice graphicsDevice, string base64Image, HorizontalAnchor horizontalAnchor, VerticalAnchor verticalAnchor) {
            using (MemoryStream textureStream = new MemoryStream(Convert.FromBase64String(base64Image))) {
                _images.Add(new OverlayImage(GetHunterName(), Texture2D.FromStream(graphicsDevice, textureStream), horizontalAnchor, verticalAnchor));
            }
        }

        /// <summary>
        /// Add new image for broadcast.
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="horizontalAnchor">Anchor of the image in relation to the users sprite.</param>
        /// <param name="verticalAnchor">Anchor of the image in relation to the users sprite.</param>
        public void AddImage(Microsoft.Xna.Framework.Graphics.Texture2D img, HorizontalAnchor horizontalAnchor, VerticalAnchor verticalAnchor) {
            lock (SyncLock) {
                // Older images stay in the list only as inactive; UpdateImages frees and removes
                // them on the next sweep, while DrawImages picks the first active one, so the
                // newest image is the one shown.
                if (_images.Count > 0) { // turn off the images added earlier.
                    foreach (OverlayImage image in _images) {
                        image.SetActive(false);
                    }
                }
                _images.Add(new OverlayImage(GetHunterName(), img, horizontalAnchor, verticalAnchor));
            }
        }

        public void LinkToTile(MapComponent mapComponent, ClientGameStatus clientGameStatus) {
            Hunter hunter;

            lock (SyncLock) {
                hunter = clientGameStatus.FindHunter(GetHunterName());

                if (hunter != null) {
                    for (int i = _images.Count - 1; i >= 0; i--) {
                        OverlayImage image = _images[i];
                        // DateTime.Now is wall-clock time, not game time. An image created at
                        // 12:00:00 turns inactive on the first link after 12:00:30.
                        if (DateTime.Now > image.GetCreatedAt().AddSeconds(30)) {
                            image.SetActive(false);
                        }
                    }
                    // Moves this overlay to the cell at the hunter's current position so the
                    // drawing follows the hunter.
                    Cell cell = mapComponent.GetMap().GetCell(hunter.x, hunter.y);
                    // Removes this overlay from the old cell before adding it to the new one, so
                    // it is never listed in two cells at once.
                    if (cell != _tile) {
                        _tile.GetOverlays().Remove(this);
                        _tile = cell;
                        _tile.GetOverlays().Add(this);
                    }
                } else {
                    // Without a hunter all images are turned off; the next UpdateImages removes
                    // them and then marks the overlay inactive.
                    foreach (OverlayImage image in _images) {
                        image.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Has no lock of its own; the manager calls it only while it holds its own lock during
        /// Update.
        /// </summary>
        internal void UpdateImages() {
            for (int i = _images.Count - 1; i >= 0; i--) {
                OverlayImage image = _images[i];
                // Fade may turn the image inactive when it is more than 20 seconds old, so that
                // image is disposed and removed in this same pass.
                image.Fade();

                if (!image.IsActive()) {
                    image.DisposeTexture();
                    _images.RemoveAt(i);
                }
            }

            if (_images.Count == 0) {
                SetActive(false);
            }
        }

        public void DrawImages(GameTime gameTime, SpriteBatch spriteBatch, float scaleSize) {
            lock (SyncLock)
            try {
                if (_images.Count > 0) {
                    // Images are never turned back on once off, so after AddImage this finds the
                    // most recent image.
                    OverlayImage image = _images.FirstOrDefault(candidate => candidate.IsActive());
                    if (image == null)
                        return;

                    Microsoft.Xna.Framework.Vector2 p = _tile.GetPosition(false);
                    // Left anchor puts the image 6 px left of the tile origin; right anchor lines
                    // its right edge up at X + 54, so a 30 px wide image starts at X + 24.
                    if (image.GetHorizontalAnchor() == HorizontalAnchor.Left) p.X -= 6f;
                    else p.X = p.X + (54 - image.GetTexture().Width);

                    // Top anchor draws it 48 px below the tile origin; bottom anchor puts its
                    // bottom edge on the tile origin, so a 20 px high image starts at Y − 20.
                    if (image.GetVerticalAnchor() == VerticalAnchor.Top) p.Y += 48f;
                    else p.Y -= image.GetTexture().Height;

                    spriteBatch.Draw(image.GetTexture(), p, image.GetTint());
                }
            } catch (Exception) {

            }
        }

        public void Dispose() {
            lock (SyncLock) {
                foreach (OverlayImage image in _images) {
                    image.DisposeTexture();
                }
                _images.Clear();
            }
        }
    }
    /// <summary>
    /// Holds one queued image with its anchors, its creation time and the tint that fades it. The
    /// owning overlay sets it inactive and then disposes its texture.
    /// </summary>
    private sealed class OverlayImage {
        private string _hunterName;
        private DateTime _dateCreated;
        private Microsoft.Xna.Framework.Graphics.Texture2D _texture;
        private HunterOverlayManager.HorizontalAnchor _horizontalAnchor;
        private HunterOverlayManager.VerticalAnchor _verticalAnchor;
        private Microsoft.Xna.Framework.Color _tint;
        private bool _active;

        public OverlayImage(string hunterName, Microsoft.Xna.Framework.Graphics.Texture2D texture, HunterOverlayManager.HorizontalAnchor horizontalAnchor, HunterOverlayManager.VerticalAnchor verticalAnchor) {
            SetHunterName(hunterName);
            SetDateCreated(DateTime.Now);
            SetTexture(texture);
            SetHorizontalAnchor(horizontalAnchor);
            SetVerticalAnchor(verticalAnchor);
            SetActive(true);
            // Opaque white tint, so the texture is drawn in its own colours until the first Fade.
            SetTint(new Microsoft.Xna.Framework.Color(255, 255, 255));
        }

        public string GetHunterName() {
            return _hunterName;
        }

        private void SetHunterName(string hunterName) {
            _hunterName = hunterName;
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
            return _horizontalAnchor;
        }

        private void SetHorizontalAnchor(HunterOverlayManager.HorizontalAnchor horizontalAnchor) {
            _horizontalAnchor = horizontalAnchor;
        }

        public HunterOverlayManager.VerticalAnchor GetVerticalAnchor() {
            return _verticalAnchor;
        }

        private void SetVerticalAnchor(HunterOverlayManager.VerticalAnchor verticalAnchor) {
            _verticalAnchor = verticalAnchor;
        }

        public Microsoft.Xna.Framework.Color GetTint() {
            return _tint;
        }

        public void SetTint(Microsoft.Xna.Framework.Color color) {
            _tint = color;
        }

        public bool IsActive() {
            return _active;
        }

        public void SetActive(bool value) {
            _active = value;
        }

        /// <summary>
        /// Whole seconds since creation, truncated. At 10 s the tint is 255 − 70 = 185 on all four
        /// channels, at 20 s it is 115, and at 21 s the image turns inactive. Alpha is lowered
        /// along with colour, so the image dims and turns see-through together.
        /// </summary>
        public void Fade() {
            int totalSecondsPast = (int)(DateTime.Now - GetCreatedAt()).TotalSeconds;

            if (totalSecondsPast > 20) {
                SetActive(false);
            } else {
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
