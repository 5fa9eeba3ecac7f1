/*
 * Looks up a MapBasedAudioEvents component in the loaded scene and answers with its GameStart
 * value, or reports failure with GET_MAP_AUDIO_FAILED when the scene has none. Nothing is sent
 * over the network; the answer set through SetAnswer receives the result synchronously during
 * Execute.
 */
using Svelto.ServiceLayer;
using UnityEngine;

namespace Services.Local
{
    class GetGameStartAudioRequest : IGetGameStartAudioRequest
    {
        
        private IServiceAnswer<string> _answer;

        public void Execute()
        {
            Simulation.MapBasedAudioEvents mapBasedAudioEvents = Object.FindObjectOfType<Simulation.MapBasedAudioEvents>();
                
            if (mapBasedAudioEvents)
            {
                Utility.Console.SystemLog("Found Name: " + mapBasedAudioEvents.gameObject.name);
            }
                
            // Failure is only reported when an answer with a failed callback is set; otherwise a
            // missing component ends Execute without any callback.
            if (mapBasedAudioEvents == null)
            {
                
                if (_answer != null && _answer.failed != null)
                {
                    var dto = new ServiceBehaviour(StringCode.GET_MAP_AUDIO_FAILED);
                    dto.exceptionThrown = new System.Exception(
                        "Failed to find a MapBasedAudioEvents component in the scene - such audio will be missing");

                    _answer.failed(dto);
                }
            }
            else
            {
                _answer.succeed(mapBasedAudioEvents.GameStart);
            }
        }

        public IServiceRequest SetAnswer(IServiceAnswer<string> answer)
        {
            this._answer = answer;
            return this;
        }
    }
}
