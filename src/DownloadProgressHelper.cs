/*
 * Turns downloaded and total byte counts into chunk-based progress: how many whole chunks are
 * done, how many chunks there are, the fraction of the current chunk and the fraction of the
 * whole. Inputs are clamped first, and every chunk is chunkBytes long except the last, which
 * covers whatever bytes remain.
 */
using UnityEngine;

public class DownloadProgressHelper
{
    public struct ChunkBasedProgressInfo
    {
        public int downloadedChunkCount;
        public int totalChunkCount;
        public float progressOfCurChunk;
        public float progressOfTotal;
    }

    public static ChunkBasedProgressInfo GetChunkBasedProgressInfo(long downloadedBytes, long totalBytes, long chunkBytes = 3145728)
    {
        // A negative total becomes 1; a total of 0 stays 0, giving zero chunks and leaving both
        // progress fractions at 0.
        if (totalBytes < 0)
        {
            totalBytes = 1;
        }

        if (downloadedBytes < 0)
        {
            downloadedBytes = 0;
        }

        if (downloadedBytes > totalBytes)
        {
            downloadedBytes = totalBytes;
        }

        // Example with the default chunk size: total 7,000,000 gives ceil(2.225) = 3 chunks;
        // downloaded 4,000,000 gives floor(1.27) = 1 done, so the current chunk is (4,000,000 -
        // 3,145,728) / 3,145,728 ≈ 0.27.
        int totalChunkCount = Mathf.CeilToInt(totalBytes / (float)chunkBytes);
        int downloadedChunkCount = Mathf.Min(totalChunkCount, Mathf.FloorToInt(downloadedBytes / (float)chunkBytes));
        long downloadedBytesIfChunkBased = downloadedChunkCount * chunkBytes;

        ChunkBasedProgressInfo progressInfo = new ChunkBasedProgressInfo();

        progressInfo.totalChunkCount = totalChunkCount;
        progressInfo.downloadedChunkCount = downloadedChunkCount;

        if (totalBytes > 0)
        {
            progressInfo.progressOfTotal = Mathf.Min(1, downloadedBytes / (float)totalBytes);

            // Chunks before the last are measured against a full chunkBytes; the last is measured
            // against its real remaining size, e.g. 6,500,000 of 7,000,000 gives 208,544 / 708,544
            // ≈ 0.29.
            if (downloadedChunkCount < totalChunkCount - 1)
            {
                progressInfo.progressOfCurChunk = (downloadedBytes - downloadedBytesIfChunkBased) / (float)chunkBytes;
            }
            else if (totalBytes - downloadedBytesIfChunkBased <= 0)
            {
                // Reached when the whole chunks already cover the total, e.g. a total of exactly
                // two chunks with everything downloaded.
                progressInfo.progressOfCurChunk = 1;
            }
            else
            {
                progressInfo.progressOfCurChunk = (downloadedBytes - downloadedBytesIfChunkBased) / (float)(totalBytes - downloadedBytesIfChunkBased);
            }

            progressInfo.progressOfCurChunk = Mathf.Min(1, progressInfo.progressOfCurChunk);
        }

        return progressInfo;
    }
}
