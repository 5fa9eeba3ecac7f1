/*
 * Sends a garage slot index and a new name to the server, then on reply updates the cached slot
 * name and answers with the name.
 */
using Services.Web.Internal;
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class SetRobotNameRequest : BaseService, ISetRobotNameRequest
    {
        SetRobotNameDependency _dependency;

        public SetRobotNameRequest() : base(StringCode.SET_CURRENT_ROBOT) { }

        public void Inject(SetRobotNameDependency dependency)
        {
            _dependency = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<string> answer)
        {
            _answer = answer;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            PlayerIOClient.Message request = PlayerIOClient.Message.Create("SetRobotName");
            // Index goes first, then the name, in the SetRobotName message.
            request.Add(_dependency.index);
            request.Add(_dependency.name);
            return request;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            // The cache is updated during parsing, before the answer runs; garageSlots must
            // already hold this index or the dictionary indexer throws KeyNotFoundException.
            CacheDTO.garageSlots[_dependency.index].name = _dependency.name;

            _onSuccessCallback = () => {
                var answer = _answer as IServiceAnswer<string>;

                if (answer != null && answer.succeed != null) 
                    answer.succeed(_dependency.name);
            };
        }
    }
}
