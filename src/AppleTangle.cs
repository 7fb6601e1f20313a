namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// A key holder that the store plug-in generates. The store keys are not in the project and
    /// none is made: Data() is empty.
    /// </summary>
    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
