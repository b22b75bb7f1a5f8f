/*
 * Replacement for the XNA 3.1 graphics and timing members that MonoGame lacks, each handing on to
 * MonoGame: SpriteBatch.Begin with a blend mode and a save-state mode, PrimitiveType.TriangleFan
 * and GameTime's real-time values.
 */
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        AlphaBlend = 1,
    }

    public enum SaveStateMode
    {
        SaveState = 1,
    }

    public static class Xna31Extensions
    {
        /// <summary>
        /// XNA 3.1 blended alpha without premultiplying it. MonoGame's SpriteBatch sets its own
        /// states at every Begin, so there is nothing to save.
        /// </summary>
        public static void Begin(this SpriteBatch batch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            batch.Begin(sortMode, BlendState.NonPremultiplied);
        }

        extension(PrimitiveType)
        {
            /// <summary>
            /// MonoGame has no triangle fans; this value is only handed to vertices that draw
            /// nothing.
            /// </summary>
            public static PrimitiveType TriangleFan
            {
                get { return (PrimitiveType)(-1); }
            }
        }

        extension(GameTime gameTime)
        {
            public TimeSpan ElapsedRealTime
            {
                get { return gameTime.ElapsedGameTime; }
            }

            public TimeSpan TotalRealTime
            {
                get { return gameTime.TotalGameTime; }
            }
        }
    }
}
