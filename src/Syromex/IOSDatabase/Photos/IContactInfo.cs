/*
 * Describes one contact record. Its two identifiers, Id and StoreId, are get-only. Its names,
 * pronunciations, organization fields, note, favorite flag, nickname and dates all have setters,
 * so callers can edit them in place.
 */
using System;

namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 联系人信息
	/// </summary>
	public interface IContactInfo
	{
		/// <summary>
		/// Id has no setter, so callers cannot reassign it.
		/// </summary>
		int Id { get; }
		/// <summary>
		/// 联系人的所属群组ID
		/// </summary>
		int StoreId { get; }
		
		string GivenName { get; set; }
		string MiddleName { get; set; }
		string FamilyName { get; set; }
		DateTime CreateTime { get; set; }
		DateTime ModifyTime { get; set; }
		string Prefix { get; set; }
		string Suffix { get; set; }
		string GivenPronunciation { get; set; }
		string FamilyPronunciation { get; set; }
		string MiddlePronunciation { get; set; }
		bool Favorited { get; set; }
		string Note { get; set; }
		string Nickname { get; set; }
		string JobTitle { get; set; }
		string Company { get; set; }
		string Department { get; set; }
		DateTime Birthday { get; set; }
	}
}
