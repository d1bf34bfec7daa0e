using System;

namespace WinRTBase.Code.Web
{
    /// <summary>
    /// Result of Get.Start: the body as a string for Get.TypeEnum.Text, as bytes for Binary.
    /// </summary>
    public interface IGet
    {
        void Failed(object systemReference, object clientReference, string error);
        void Success(object systemReference, object clientReference, string value);
        void Success(object systemReference, object clientReference, byte[] value);
    }
}
