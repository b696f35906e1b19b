using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet
{
    // StorageComponent.cs

    public class StorageComponent
    {
        // コンストラクタ
        public StorageComponent()
        {
          

        }
       

    }
}
