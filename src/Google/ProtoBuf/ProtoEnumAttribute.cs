using System;

namespace Google.ProtoBuf {
	[AttributeUsage (AttributeTargets.Field, AllowMultiple = false)]
	public sealed class ProtoEnumAttribute : Attribute {
            /// <summary>
            /// hasValue tells an explicit Value of 0 apart from no value, since enumValue also
            /// starts at 0.
            /// </summary>
            private bool hasValue = false;
            private int enumValue = 0;

            public ProtoEnumAttribute() {
            }
            /// <summary>
            /// Gets/sets the value on-the-wire; if not specified, the Enum int is used
            /// </summary>
            public int Value {
                get { return enumValue; }
                // Any assignment, including 0, marks the value as set.
                set { this.enumValue = value; this.hasValue = true; }
            }
            public bool HasValue() {
                return hasValue;
            }

            private string name;
            /// <summary>
            /// Gets/sets the name of the member to be associated with the field
            /// </summary>
            public string Name {
                get { return name; }
                set { name = value; }
            }
	}
}
