namespace Game.ExternalServices.Facebook
{
	/// <summary>
	/// Data structure that describes an FB friend
	/// </summary>
	public struct FacebookFriendData
	{
		public string name;
		public string id;
        
		/// <summary>
		/// Both fields are plain public strings, so a default instance has null name and id.
		/// </summary>
		public FacebookFriendData(string name, string id)
		{
			this.name = name;
			this.id = id;
		}
	}
}
