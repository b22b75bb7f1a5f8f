/*
 * Base class for screens and popups; its empty virtual callbacks receive button clicks and yes/no
 * results.
 */
namespace Charge
{
    public class Messenger
    {
        public const int Flag_MoveCamera = 0x0001;

        public const int Flag_Close = 0x0001;

        public virtual void ButtonClicked( int button, Messenger clicker )
        {
            
        }

        public virtual void SureResult( bool bResult, int passParam )
        {
            
        }
    }
}
