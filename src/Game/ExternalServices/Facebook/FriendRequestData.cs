namespace Game.ExternalServices.Facebook
{
	/// <summary>
	/// Data structure of a request to or from other FB friends
	/// </summary>
	public struct FriendRequestData
	{
		public string requestID;
		public string userName;
		public string friendID;
        
		/// <summary>
		/// The argument order is request id, user name, friend id, which differs from the field
		/// order.
		/// </summary>
		public FriendRequestData(string requestID, string userName, string friendID)
		{
            this.friendID = friendID;
			this.requestID = requestID;
			this.userName = userName;
		}
	}
}
