// Stand-in for NGUI 2.x's UILabel: keeps its text, font and settings, and wraps the text into processedText as NGUI does.
using UnityEngine;

public class UILabel : UIWidget
{
	UIFont mFont;
	string mText = "";
	int mMaxLineWidth, mMaxLineCount;
	bool mEncoding = true, mMultiline = true, mPassword;
	string mProcessedText = "";
	Vector3 mLastScale;
	Vector2 mSize = Vector2.one;

	public string text { get => mText; set { if (value == null) value = ""; if (mText != value) { mText = value; mChanged = true; } } }
	public UIFont font { get => mFont ?? (mFont = UIFont.defaultFont); set { if (mFont != value) { mFont = value; mChanged = true; } } }
	public int lineWidth { get => mMaxLineWidth; set { if (mMaxLineWidth != value) { mMaxLineWidth = value; mChanged = true; } } }
	public bool multiLine { get => mMultiline; set { if (mMultiline != value) { mMultiline = value; mChanged = true; } } }
	public override Material material { get => mMat != null ? mMat : font.material; set => base.material = value; }

	// The text as shown: "\n" escapes turned into line breaks, masked when a password, wrapped at lineWidth pixels
	// (lineWidth / scale.x in font units) and cut to maxLineCount lines (one line when not multiLine).
	public string processedText
	{
		get
		{
			if (mChanged || mLastScale != cachedTransform.localScale) ProcessText();
			return mProcessedText;
		}
	}

	public override Vector2 relativeSize { get { string s = processedText; return mSize; } }

	void ProcessText()
	{
		mChanged = false;
		mLastScale = cachedTransform.localScale;
		string s = mPassword ? new string('*', mText.Length) : mText.Replace("\\n", "\n");
		float width = mMaxLineWidth > 0 && mLastScale.x > 0f ? mMaxLineWidth / mLastScale.x : float.MaxValue;
		mProcessedText = UIFont.Wrap(s, width, mMultiline ? mMaxLineCount : 1, mEncoding);
		mSize = string.IsNullOrEmpty(mProcessedText) ? Vector2.one : UIFont.PrintedSize(mProcessedText, mEncoding);
	}

	public override void MakePixelPerfect()
	{
		Vector3 scale = cachedTransform.localScale;
		scale.x = scale.y = font.size;
		cachedTransform.localScale = scale;
		base.MakePixelPerfect();
	}
}
