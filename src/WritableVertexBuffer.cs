/*
 * Appends vertex batches into one dynamic vertex buffer as a ring: each write goes right after the
 * previous one with NoOverwrite, and a batch that would not fit restarts at element 0 with
 * Discard. SetData returns the element index where the batch begins, for drawing it from the
 * buffer.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet
{
    public class WritableVertexBuffer<T> where T : struct
    {
        DynamicVertexBuffer vb;

        public DynamicVertexBuffer VertexBuffer
        {
            get { return vb; }
        }

        int currentPosition;
        int maxElementCount;

        public WritableVertexBuffer(GraphicsDevice device, int maxElementCount)
        {
            vb = new DynamicVertexBuffer(device, typeof(T), maxElementCount, BufferUsage.None);

            this.maxElementCount = maxElementCount;
        }

        public int WriteData(T[] vertices)
        {
            return SetData(vertices, 0, vertices.Length);
        }

        public int SetData(T[] vertices, int startIndex, int elementCount)
        {
            int currentPosition = this.currentPosition;

            SetDataOptions sdo = SetDataOptions.NoOverwrite;

            // With capacity 100, position 90 and 20 elements, 110 exceeds 100, so writing restarts
            // at 0, returns 0 and leaves the position at 20.
            if (currentPosition + elementCount > maxElementCount)
            {
                // overflow
                currentPosition = 0;

                sdo = SetDataOptions.Discard;
            }

            int size = vb.VertexDeclaration.VertexStride;
            // The byte offset is the element index times the vertex stride.
            vb.SetData(currentPosition * size, vertices, startIndex, elementCount, size, sdo);

            this.currentPosition = currentPosition + elementCount;

            return currentPosition;
        }
    }
}
