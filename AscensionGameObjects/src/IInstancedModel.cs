/*
 * Contract for models that copy their world transform into an array.
 */
namespace Ascension.GameObjects
{
    interface IInstancedModel
    {
        void CopyWorldToArray();
    }
}
