using System;

namespace GenericBase.BaseClasses
{
	/// <summary>
	/// The user of the frame as IDtm::Config reports it (FDTUserInformation). The level decides
	/// whether parameters may be written: an observer may not.
	/// </summary>
	public class UserInfo
	{
		public UserInfo(string userName, USERLEVEL userLevel, string loginLocation, DateTime loginTime,
			string projectName, bool administrator, bool oemService)
		{
			UserLevel = userLevel;
		}

		public USERLEVEL UserLevel { get; }
	}
}
