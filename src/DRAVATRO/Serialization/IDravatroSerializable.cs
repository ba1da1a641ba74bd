using System.IO;

namespace DRAVATRO.Serialization
{
	public interface IDravatroSerializable
	{
		#region Methods

		/// <summary>
		/// Returns an IDravatroSerializable, so a caller should use the returned object, which need
		/// not be the instance the method was called on.
		/// </summary>
		IDravatroSerializable ReadBinary( BinaryReader aInput );
		/// <summary>
		/// Any reader should consume fields in the same order and types as this writes them, or
		/// later fields are read from the wrong bytes.
		/// </summary>
		void WriteBinary( BinaryWriter aOutput );

		#endregion //Methods
	}
}
