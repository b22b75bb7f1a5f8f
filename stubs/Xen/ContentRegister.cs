/*
 * Stand-in for Xen's content register: an owner loads its content through a ContentManager rooted
 * at Content as soon as the graphics device exists.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Xen
{
    public interface IContentOwner
    {
        void LoadContent(ContentRegister content, DrawState state, ContentManager manager);
        void UnloadContent(ContentRegister content, DrawState state);
    }

    public class ContentRegister
    {
        private IGraphicsDeviceService graphics;
        private ContentManager manager;

        public ContentRegister(Game game)
        {
            graphics = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));
            manager = new ContentManager(game.Services, "Content");
        }

        public void Add(IContentOwner owner)
        {
            if (graphics.GraphicsDevice != null)
                owner.LoadContent(this, new DrawState(graphics.GraphicsDevice), manager);
            else
                graphics.DeviceCreated += delegate { owner.LoadContent(this, new DrawState(graphics.GraphicsDevice), manager); };
        }
    }
}
