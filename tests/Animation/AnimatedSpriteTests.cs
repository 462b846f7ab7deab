using System;
using System.IO;
using System.Text;
using AnimationLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests.Animation
{
    public class AnimatedSpriteTests
    {
        // Three states: "walk" of three 100 ms frames side by side, "die" of two 50 ms frames and
        // "still" of one frame with no length.
        private const string Payload = @"<?xml version=""1.0""?>
<AnimatedSprite>
  <Name>hunter</Name>
  <VisualStateList>
    <VisualState><Name>walk</Name><SpriteSourceList>
      <SpriteSource><FrameLengthSeconds>0.1</FrameLengthSeconds><SourceRectangle><X>0</X><Y>0</Y><Width>4</Width><Height>4</Height></SourceRectangle></SpriteSource>
      <SpriteSource><FrameLengthSeconds>0.1</FrameLengthSeconds><SourceRectangle><X>4</X><Y>0</Y><Width>4</Width><Height>4</Height></SourceRectangle></SpriteSource>
      <SpriteSource><FrameLengthSeconds>0.1</FrameLengthSeconds><SourceRectangle><X>8</X><Y>0</Y><Width>4</Width><Height>4</Height></SourceRectangle></SpriteSource>
    </SpriteSourceList></VisualState>
    <VisualState><Name>die</Name><SpriteSourceList>
      <SpriteSource><FrameLengthSeconds>0.05</FrameLengthSeconds><SourceRectangle><X>12</X><Y>0</Y><Width>4</Width><Height>4</Height></SourceRectangle></SpriteSource>
      <SpriteSource><FrameLengthSeconds>0.05</FrameLengthSeconds><SourceRectangle><X>16</X><Y>0</Y><Width>4</Width><Height>4</Height></SourceRectangle></SpriteSource>
    </SpriteSourceList></VisualState>
    <VisualState><Name>still</Name><SpriteSourceList>
      <SpriteSource><FrameLengthSeconds>0</FrameLengthSeconds><SourceRectangle><X>8</X><Y>0</Y><Width>4</Width><Height>4</Height></SourceRectangle></SpriteSource>
    </SpriteSourceList></VisualState>
  </VisualStateList>
</AnimatedSprite>";

        private static AnimatedSprite ReadSprite()
        {
            MemoryStream data = new MemoryStream();
            // leaveOpen keeps the stream usable after the writer is disposed. Disposing flushes
            // the two strings into it, so the position is rewound only afterwards.
            using (BinaryWriter writer = new BinaryWriter(data, Encoding.UTF8, true))
            {
                // Each Write(string) puts a length prefix before the UTF-8 bytes. The stream
                // therefore holds the name first and then the XML payload.
                writer.Write("AnimatedSprite");
                writer.Write(Payload);
            }
            data.Position = 0;
            return new ContentReader(data).ReadObject<AnimatedSprite>(new AnimatedSpriteReader());
        }

        // Each frame of the texture is filled with its own red value: frame i is red 10 * (i + 1).
        private static int DrawnFrame(AnimatedSpriteInstance instance, GraphicsDevice device)
        {
            RenderTarget2D target = new RenderTarget2D(device, 8, 8);
            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);
            instance.Draw(new SpriteBatch(device));
            Color[] pixels = new Color[64];
            target.GetData(pixels);
            // The sprite sits at (4, 4), so this reads row 4, column 4, index 36 of the 8 by 8
            // target. Red 50 gives 4, the second "die" frame at X 16.
            return pixels[4 * 8 + 4].R / 10 - 1;
        }

        private static void Tick(AnimatedSpriteInstance instance, int milliseconds)
        {
            // Only the elapsed time, the second argument, is set. Total time stays zero.
            instance.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds)));
        }

        [Fact]
        public void ReadSpriteAnimatesLoopsAndHoldsLastFrameWhenFinished()
        {
            AnimatedSprite sprite = ReadSprite();
            GraphicsDevice device = new GraphicsDevice();
            Texture2D texture = new Texture2D(device, 20, 4);
            Color[] pixels = new Color[80];
            for (int i = 0; i < pixels.Length; i++)
            {
                // i % 20 is the column within a row of 20, and / 4 picks its 4-pixel frame. Pixel
                // 17 gives frame 4, red 50.
                pixels[i] = new Color(10 * (i % 20 / 4 + 1), 0, 0, 255);
            }
            texture.SetData(pixels);
            sprite.SetTexture(texture);

            AnimatedSpriteInstance instance = sprite.CreateInstance();
            instance.Position = new Vector2(4, 4);
            Assert.Equal("walk", instance.StateName);
            Assert.Equal(0, DrawnFrame(instance, device));
            // 150 ms into 100 ms frames falls in the second "walk" frame.
            Tick(instance, 150);
            Assert.Equal(1, DrawnFrame(instance, device));
            Tick(instance, 200);
            Assert.Equal(0, DrawnFrame(instance, device)); // 350 ms wraps to 50 ms
            Assert.False(instance.Finished);

            instance.StateName = "die";
            instance.Reset();
            instance.StateName = "die";
            instance.Loop = false;
            // 60 ms into 50 ms frames falls in the second "die" frame, texture column 4.
            Tick(instance, 60);
            Assert.Equal(4, DrawnFrame(instance, device));
            // 160 ms in all passes the 100 ms length of "die", and Loop is off.
            Tick(instance, 100);
            Assert.True(instance.Finished);
            Assert.Equal(4, DrawnFrame(instance, device));
            Tick(instance, 60);
            Assert.Equal(4, DrawnFrame(instance, device)); // the last frame is held

            // A looping state with no length shows its frame and the update returns.
            instance.StateName = "still";
            instance.Loop = true;
            // Running the tick on a task with a 10 s limit makes an Update that never returns fail
            // the test instead of hanging the run.
            Assert.True(System.Threading.Tasks.Task.Run(() => Tick(instance, 60)).Wait(TimeSpan.FromSeconds(10)), "Update did not return.");
            // "still" uses the rectangle at X 8, so texture column 2.
            Assert.Equal(2, DrawnFrame(instance, device));
        }

        [Fact]
        public void UnknownStateNameThrowsAndKeepsState()
        {
            AnimatedSpriteInstance instance = ReadSprite().CreateInstance();
            Assert.Throws<IndexOutOfRangeException>(() => instance.StateName = "fly");
            Assert.Equal("walk", instance.StateName);
        }
    }
}
