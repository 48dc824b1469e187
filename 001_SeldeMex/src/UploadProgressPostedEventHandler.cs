/*
 * Callback signature for reporting the percentage of an upload completed, keyed by post and board
 * IDs.
 */
namespace SeldeMex {
    public delegate void UploadProgressMessageHandler(string postId, string boardId, int percentageCompleted);
}
