/*
 * Round-trips response VOs through MsgPack's ObjectPacker and checks the packed bytes against the
 * MessagePack format. No Unity objects are involved, so the class needs no OnPhone base.
 */
using Game.VO;
using Xunit;

namespace Game.Tests
{
	public class MessagePackTests
	{
		[Fact]
		public void ResponseVoSurvivesPackAndUnpack()
		{
			// The exp value of 5000000000 is beyond Int32, so the round trip checks that a 64-bit
			// field is kept; the -5 reward code checks signed values.
			var sent = new ResponseDataElements.ClearResponse
			{
				coin = 1200,
				exp = new ResponseDataElements.Exp { gain = 30, rankup = true, rank = 4, exp = 5000000000L },
				collect_item = new[] { new ResponseDataElements.CollectItem { code = 7, count = 2, reward_codes = new[] { 1, 300, -5 } } },
				event_status = 1,
			};
			byte[] bytes = new MsgPack.ObjectPacker().Pack(sent);
			var back = new MsgPack.ObjectPacker().Unpack<ResponseDataElements.ClearResponse>(bytes);
			Assert.Equal(1200, back.coin);
			Assert.True(back.exp.rankup);
			Assert.Equal(5000000000L, back.exp.exp);
			Assert.Equal(new[] { 1, 300, -5 }, back.collect_item[0].reward_codes);
			// clear_reward was never set, yet the test expects it to read back with free_gem 0.
			Assert.Equal(0, back.clear_reward.free_gem);
		}

		[Fact]
		public void PackedMapUsesFieldNamesAndSmallestIntegers()
		{
			byte[] bytes = new MsgPack.ObjectPacker().Pack(new ResponseDataElements.ChargeBonus { charged_bonus = 1, free_gem = 200, paid_gem = -1 });
			// fixmap of 3, "charged_bonus" 1, "free_gem" uint8 200, "paid_gem" negative fixint
			Assert.Equal(0x83, bytes[0]);
			// 0xad is a fixstr of length 13, the length of "charged_bonus".
			Assert.Equal(0xad, bytes[1]);
			// Counting from the end: 0xff is -1 as a negative fixint, and the nine bytes before it
			// are "paid_gem" as a fixstr. That puts 200's uint8 marker 0xcc at Length-12 and its
			// value at Length-11.
			Assert.Equal(new byte[] { 0xcc, 200 }, new[] { bytes[bytes.Length - 12], bytes[bytes.Length - 11] });
			Assert.Equal(0xff, bytes[bytes.Length - 1]);
		}
	}
}
