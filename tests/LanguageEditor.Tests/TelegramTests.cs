/*
 * Checks the checksum and splitting rules of both framings and the bytes a Telegram produces.
 * Dongle frames start with 0xAA and carry a serial, while cable frames carry none and follow each
 * other directly. Each ends in a two-byte sum over n through data. The sums in the test data can
 * be checked by hand.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QNCommunication;
using Xunit;

namespace LanguageEditor.Tests
{
    /// <summary>
    /// Both framings' checksums and telegram parsing.
    /// </summary>
    public class TelegramTests
    {
        [Fact]
        public void DongleFramesAreParsedFromIndexZeroOn()
        {
            // 0xAA n snU snH snL cmd data sumH sumL, the sum over n..data.
            List<byte> bytes = new List<byte> { 0xAA, 3, 0x81, 0x0D, 0x2C, 0xB0, 3, 21, 2, 0x01, 0x87,
                0xAA, 1, 0x12, 0x05, 0x07, 0x59, 4, 0x00, 0x7C };
            List<Telegram> telegrams = new QNDonglePort("/dev/null").getTelegrams(bytes);
            Assert.Equal(2, telegrams.Count);
            Assert.Equal(0xB0, telegrams[0].Command);
            Assert.Equal(new SerialNumber(0x81, 0x0D, 0x2C), telegrams[0].Serial);
            Assert.Equal(new byte[] { 3, 21, 2 }, telegrams[0].GetData());
            Assert.Equal(new SerialNumber(0x12, 0x05, 0x07), telegrams[1].Serial);
            // The true sum here is 0x5F, not 0x60, and a bad frame makes the whole call return
            // null.
            Assert.Null(new QNDonglePort("/dev/null").getTelegrams(new List<byte> { 0xAA, 0, 1, 2, 3, 0x59, 0, 0x60 }));

            // A frame without data is stepped over and holds empty data.
            Task<List<Telegram>> parse = Task.Run(() => new QNDonglePort("/dev/null").getTelegrams(
                new List<byte> { 0xAA, 0, 0x12, 0x05, 0x07, 0x59, 0x00, 0x77, 0xAA, 0, 0x12, 0x05, 0x07, 0xEE, 0x01, 0x0C }));
            // Runs on a task with a 5-second limit so that a parser stuck on n = 0 fails the test
            // instead of hanging it.
            Assert.True(parse.Wait(5000), "getTelegrams did not end");
            Assert.Equal(new byte[] { 0x59, 0xEE }, parse.Result.ConvertAll(t => t.Command).ToArray());
            Assert.Empty(parse.Result[0].GetData());
        }

        [Fact]
        public void CableFramesFollowEachOther()
        {
            // n cmd data sumH sumL, the sum over n..data.
            List<byte> bytes = new List<byte> { 3, 0xBA, 0x82, 0x1D, 0x59, 0x01, 0xB5, 2, 0xE4, 0x11, 0x22, 0x01, 0x19 };
            List<Telegram> telegrams = new QNCablePort("/dev/null").getTelegrams(bytes);
            Assert.Equal(2, telegrams.Count);
            Assert.Equal(new List<byte> { 0x82, 0x1D, 0x59 }, telegrams[0].Data);
            Assert.Equal(0xE4, telegrams[1].Command);
            Assert.Equal(new List<byte> { 0x11, 0x22 }, telegrams[1].Data);
        }

        [Fact]
        public void TelegramBytesEndInTheBigEndianSum()
        {
            Telegram t = new Telegram(new SerialNumber(0, 0, 0));
            t.Command = 0xE4;
            t.Data = new List<byte> { 0xFF, 0x80 };
            // Here the command comes before n, and the sum 0xE4 + 2 + 0xFF + 0x80 = 0x265 goes
            // high byte first.
            Assert.Equal(new byte[] { 0xE4, 2, 0xFF, 0x80, 0x02, 0x65 }, t.GetBytes());
        }
    }
}
