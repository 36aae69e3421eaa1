/*
 * Builds a fixed table of contact property labels, each pairing a numeric id and an invariant
 * label name with a display name from ML.GetText, under a PropertyLabelType category. Ids repeat
 * across categories, so id lookups always need the type as well. String lookups treat numeric text
 * as an id and other text as a label name. CheckAdd appends user-defined labels to the same list
 * at runtime.
 */
using System;
using System.Collections.Generic;
using DORLAVIO.Localization;

namespace ZALRELIN.Device.BlackBerry10 {
	public class ContactPropertyLabelList : List<IContactPropertyLabel>, IContactPropertyLabelList
	{
		#region Constructor

		/// <summary>
		/// List order matters: the Find methods and GetLabelName return the first match, and
		/// GetLabels keeps entries in this order.
		/// </summary>
		public ContactPropertyLabelList()
		{
			#region ContactPropertyLabelType.MultiRecord

			Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.MultiRecord);
			Add(2, "Mobile", ML.GetText("INF_Mobile", "Mobile"), PropertyLabelType.MultiRecord);
			// Cell reuses id 2 and the INF_Mobile text key, so Find(2, MultiRecord) and
			// GetLabelName(2, MultiRecord) return the Mobile entry, which is added first.
			Add(2, "Cell", ML.GetText("INF_Mobile", "Cell"), PropertyLabelType.MultiRecord);
			Add(3, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.MultiRecord);
			Add(4, "Work Fax", ML.GetText("INF_WorkFax", "Work Fax"), PropertyLabelType.MultiRecord);
			Add(5, "Home Fax", ML.GetText("INF_HomeFax", "Home Fax"), PropertyLabelType.MultiRecord);
			Add(6, "Pager", ML.GetText("INF_Pager", "Pager"), PropertyLabelType.MultiRecord);
			Add(7, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.MultiRecord);
			Add(8, "Callback", ML.GetText("INF_CallBack", "Callback"), PropertyLabelType.MultiRecord);
			Add(9, "Car", ML.GetText("INF_Car", "Car"), PropertyLabelType.MultiRecord);
			Add(10, "Company Main", ML.GetText("INF_CompanyMain", "Company Main"), PropertyLabelType.MultiRecord);
			Add(11, "Isdn", ML.GetText("INF_Isdn", "Isdn"), PropertyLabelType.MultiRecord);
			Add(12, "Main", ML.GetText("INF_Main", "Main"), PropertyLabelType.MultiRecord);
			Add(13, "Other Fax", ML.GetText("INF_OtherFax", "Other Fax"), PropertyLabelType.MultiRecord);
			Add(14, "Radio", ML.GetText("INF_Radio", "Radio"), PropertyLabelType.MultiRecord);
			Add(15, "Telex", ML.GetText("INF_Telex", "Telex"), PropertyLabelType.MultiRecord);
			Add(16, "TTY TDD", ML.GetText("INF_TTYTDD", "TTY TDD"), PropertyLabelType.MultiRecord);
			Add(17, "Work Mobile", ML.GetText("INF_WorkMobile", "Work Mobile"), PropertyLabelType.MultiRecord);
			Add(18, "Work Pager", ML.GetText("INF_WorkPager", "Work Pager"), PropertyLabelType.MultiRecord);
			Add(19, "Assistant", ML.GetText("INF_Assistant", "Assistant"), PropertyLabelType.MultiRecord);
			Add(20, "MMS", ML.GetText("INF_MMS", "MMS"), PropertyLabelType.MultiRecord);

			#endregion

			#region ContactPropertyLabelType.Address

			Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.Address);
			Add(2, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Address);
			Add(3, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Address);
			Add(4, "Mobile", ML.GetText("INF_Mobile", "Mobile"), PropertyLabelType.Address);

			#endregion

			#region ContactPropertyLabelType.Messaging

			Add(0, "AIM", ML.GetText("INF_AIM", "AIM"), PropertyLabelType.Messaging);
			Add(1, "MSN", ML.GetText("INF_MSN", "MSN"), PropertyLabelType.Messaging);
			Add(2, "Yahoo", ML.GetText("INF_Yahoo", "Yahoo"), PropertyLabelType.Messaging);
			Add(3, "Skype", ML.GetText("INF_Skype", "Skype"), PropertyLabelType.Messaging);
			Add(4, "QQ", ML.GetText("INF_QQ", "QQ"), PropertyLabelType.Messaging);
			Add(5, "Google Talk", ML.GetText("INF_GoogleTalk", "Google Talk"), PropertyLabelType.Messaging);
			Add(6, "ICQ", ML.GetText("INF_ICQ", "ICQ"), PropertyLabelType.Messaging);
			Add(7, "Jabber", ML.GetText("INF_Jabber", "Jabber"), PropertyLabelType.Messaging);
			Add(8, "Netmeeting", ML.GetText("INF_Netmeeting", "Netmeeting"), PropertyLabelType.Messaging);

			#endregion

			#region ContactPropertyLabelType.Calendar

			// Birthday is added before Other despite its higher id, so GetLabels(Calendar) lists
			// it in that order.
			Add(1, "Anniversary", ML.GetText("INF_Anniversary", "Anniversary"), PropertyLabelType.Calendar);
			Add(3, "Birthday", ML.GetText("INF_Birthday", "Birthday"), PropertyLabelType.Calendar);
			Add(2, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Calendar);

			#endregion

			#region ContactPropertyLabelType.Organization

			Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.Organization);
			Add(2, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Organization);
			Add(3, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Organization);

			#endregion

			#region ContactPropertyLabelType.Title

			Add(1, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Title);
			Add(2, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Title);


			#endregion

			#region ContactPropertyLabelType.Url

			Add(1, "Home", ML.GetText("INF_Home", "Home"), PropertyLabelType.Url);
			Add(2, "Work", ML.GetText("INF_Work", "Work"), PropertyLabelType.Url);
			Add(3, "Other", ML.GetText("INF_Other", "Other"), PropertyLabelType.Url);

			#endregion
		}

		#endregion

		#region IContactPropertyLabelList Members

		/// <summary>
		/// 추가 배열에 데이터 추가
		/// </summary>
		internal ContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
		{
			ContactPropertyLabel p = new ContactPropertyLabel(id, labelName, dispName, (PropertyLabelType)labelType, kind );
			base.Add(p);
			return p;
		}


		IContactPropertyLabel IContactPropertyLabelList.Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
		{
			return (IContactPropertyLabel)Add(id, labelName, dispName, labelType, kind);
		}

		/// <summary>
		/// Every built-in label in the constructor goes through this overload and so gets
		/// PropertyLabelKind.Default.
		/// </summary>
		internal ContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType)
		{
			return Add(id, labelName, dispName, labelType, PropertyLabelKind.Default);
		}

		/// <summary>
		/// 입력된 파라미터에 해당하는 Index 값의 정보를 저장해둔 ContactPropertyLabel 배열에서 반환
		/// </summary>
		public IContactPropertyLabel Find(int id, PropertyLabelType type)
		{
			foreach (IContactPropertyLabel p in this)
			{
				// Requires the label type to equal type exactly, not just share a flag bit, so a
				// User label added with type All is not found here through a narrower category.
				if (p.Id == id && p.LabelType == type)
				{
					return p;
				}
			}

			return null;
		}

		/// <summary>
		/// 입력된 파라미터에 해당하는 Index 값의 정보를 저장해둔 ContactPropertyLabel 배열에서 반환
		/// </summary>
		public IContactPropertyLabel Find(string idName, PropertyLabelType type)
		{
			int id;
			// For example, "3" with Address resolves to the Other address label by id, while
			// "Work" is matched by label name against Default and User labels.
			if (Int32.TryParse(idName, out id))
				return Find(id, type);
			return Find(idName, type, PropertyLabelKind.Default | PropertyLabelKind.User);
		}

		/// <summary>
		/// 입력된 파라미터에 해당하는 Index 값의 정보를 저장해둔 ContactPropertyLabel 배열에서 반환
		/// </summary>
		public IContactPropertyLabel Find(string name, PropertyLabelType type, PropertyLabelKind kind)
		{
			foreach (IContactPropertyLabel p in this)
			{
				// The type and kind tests only need one shared flag bit, and the name is matched
				// against LabelName case-insensitively rather than against the display name.
				if ((p.LabelType & type) != 0 && 
					(p.Kind & kind) != 0 && 
					String.Compare(name, p.LabelName, true) == 0)
				{
					return p;
				}
			}

			return null;
		}

		public IContactPropertyLabel CheckAdd(string name, PropertyLabelType labelType)
		{
			int itemp = 0;
			// Null, empty and numeric names produce no label. When TryParse fails it sets itemp to
			// 0, so every user label created here gets id 0.
			if (String.IsNullOrEmpty(name) == false && Int32.TryParse(name, out itemp) == false)
			{
				IContactPropertyLabel p = Find(name, PropertyLabelType.All, PropertyLabelKind.User);
				// For example, CheckAdd("Gym", Url) adds (0, "Gym", "Gym", All, User) the first
				// time and returns that same entry on later calls with any casing.
				if (p == null)
					p = Add(itemp, name, name, PropertyLabelType.All, PropertyLabelKind.User);

				return p;
			}

			return null;
		}

		public string GetLabelName(int id, PropertyLabelType type)
		{
			foreach (IContactPropertyLabel p in this)
			{
				// Returns the Name of the first exact id-and-type match, or String.Empty when
				// nothing matches.
				if (p.Id == id && p.LabelType == type)
				{
					return p.Name;
				}
			}

			return String.Empty;
		}

		public string GetLabelName(string idName, PropertyLabelType type)
		{
			int id;
			// A non-numeric idName skips the scan and yields String.Empty, so name-based user
			// labels cannot be resolved here.
			if (Int32.TryParse(idName, out id))
			{
				foreach (IContactPropertyLabel p in this)
				{
					if (p.Id == id && p.LabelType == type)
					{
						return p.Name;
					}
				}
			}
			return String.Empty;
		}

		public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
		{
			List<IContactPropertyLabel> list = new List<IContactPropertyLabel>();
			string lastName = String.Empty;
			foreach (IContactPropertyLabel p in this)
			{
				// A label qualifies only if its type contains every bit of type. A label is
				// skipped when its Name equals the last one accepted, which removes only
				// back-to-back repeats such as an alias that follows its original.
				if ((p.LabelType & type) == type && p.Name != lastName)
				{
					lastName = p.Name;
					list.Add(p);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Explicit read-only indexer that goes through the base list, so an index outside
		/// 0..Count-1 throws ArgumentOutOfRangeException.
		/// </summary>
		IContactPropertyLabel IContactPropertyLabelList.this[int index]
		{
			get
			{
				return base[index];
			}
		}

		#endregion
	}
}
