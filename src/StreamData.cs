/*
 * Holds one frame: its size, pixel format, timing, raw bytes and skeleton data.
 */
using HjStream;

public class StreamData
{
	public int fps;
	public int frameNum;
	public int height;
	public byte[] data;
	public int pixelFormat;
	public long timeStamp;
	public int type;
	public int width;
	public ImiSkeletonFrame skeletonFrame;
}
