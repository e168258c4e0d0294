/*
 * Plain serializable holder of per-blob fields; IsValid starts at -1, and text fields start empty,
 * not null.
 */
using System;

namespace com.obrivia.ids {

[Serializable]
sealed class PBlobCache {
	internal int BlobNum;
	internal int FldIndex;
	internal int RSIndex;
	internal int IsValid = -1;
	internal object BookMark;
	internal String MimeType = "";
	internal String FileName = "";
	internal String Extension = "";
	internal int Size;
	internal bool ToDownload;
}

}
