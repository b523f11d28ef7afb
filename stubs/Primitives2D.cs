// Stand-in for the C3.XNA Primitives2D helper, outside code that no package registry serves.
// Only the two members the game calls, drawing for real with a 1x1 white texture through the
// SpriteBatch it is given.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace C3.XNA
{
    public static class Primitives2D
    {
        private static Texture2D pixel;

        private static Texture2D Pixel(SpriteBatch spriteBatch)
        {
            if (pixel == null || pixel.GraphicsDevice != spriteBatch.GraphicsDevice)
            {
                pixel = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                pixel.SetData(new[] { Color.White });
            }
            return pixel;
        }

        public static void FillRectangle(SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
            spriteBatch.Draw(Pixel(spriteBatch), rect, color);
        }

        public static void DrawLine(SpriteBatch spriteBatch, Vector2 point1, Vector2 point2, Color color, float thickness)
        {
            Vector2 line = point2 - point1;
            float angle = (float)Math.Atan2(line.Y, line.X);
            spriteBatch.Draw(Pixel(spriteBatch), point1, null, color, angle, new Vector2(0, 0.5f), new Vector2(line.Length(), thickness), SpriteEffects.None, 0);
        }
    }
}
