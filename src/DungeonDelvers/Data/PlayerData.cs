/*
 * Stores a player's name, given on creation and replaceable later.
 */
namespace DungeonDelvers.Data
{
	public class PlayerData
	{
		public string PlayerName { get; private set; }

		public PlayerData(string name)
		{
			this.PlayerName = name;
		}

		public void SetName(string name)
		{
			this.PlayerName = name;
		}
	}
}
