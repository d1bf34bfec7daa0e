/*
 * Declares five parameterless test entry points and a resampler test whose rates and bit depth are
 * passed as strings.
 */
namespace VoipCommonCodeBase.Extendable
{
    public interface Test
    {
        void Function1();
        void Function2();
        void Function3();
        void Function4();
        void Function5();
        void TestResampler(string sourceSampleRate, string sourceBitDepth, string TargetSampleRate);
    }
}
