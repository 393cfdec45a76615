/*
 * One logged dialogue line: the timeline and knot it came from, the speaker and the text, all set
 * once by the constructor.
 */
using UnityEngine;

public class HistorySentence {
    public int timeLineId;
    public int knotId;
    public string speaker;
    public string sentence;

    public HistorySentence(int timeLineId1, int knotId1, string speaker1, string sentence1){
        timeLineId = timeLineId1;
        knotId = knotId1;
        speaker = speaker1;
        sentence = sentence1;
    }
}
