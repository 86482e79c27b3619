/*
 * REST model carrying a user id and a count, num.
 */
using ModelSuite;
namespace Game.Model
{
	/// <summary>
	/// 追加オペレーションチケットモデル
	/// </summary>
	public class DevAddiTicketModel : RESTModel
	{
		public int userId;
		public int num;
    }
}
