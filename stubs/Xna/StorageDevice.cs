/*
 * Stand-in for XNA 3.1's StorageDevice (an Xbox memory unit or hard drive), which MonoGame lacks:
 * the files of this machine are always there.
 */
namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }
    }
}
