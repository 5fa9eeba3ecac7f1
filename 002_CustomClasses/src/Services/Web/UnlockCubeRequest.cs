/*
 * Asks the server to unlock one cube for a tier and answers with UnlockCubeData holding the
 * outcome, the tech point balances and the unlocked cube list. A status of zero in the reply means
 * success, in which case the cached tech points are replaced from the reply and the cube is
 * appended to the unlocked list.
 */
using Services.Web.Internal;
using Svelto.ServiceLayer;
using System.Collections.Generic;

namespace Services.Web
{
    sealed class UnlockCubeRequest : BaseService, IUnlockCubeRequest
    {
        uint _cubeToUnlock;
        uint _tier;

        public UnlockCubeRequest() : base(StringCode.UNLOCK_CUBES_ERROR) { }

        /// <summary>
        /// Expects the cube id at index 0 and the tier at index 1.
        /// </summary>
        public void Inject(uint[] dependency)
        {
            _cubeToUnlock = dependency[0];
            _tier = dependency[1];
        }

        public IServiceRequest SetAnswer(IServiceAnswer<UnlockCubeData> answer)
        {
            _answer = answer;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            PlayerIOClient.Message request = PlayerIOClient.Message.Create("UnlockCube");
            request.Add(_cubeToUnlock);
            request.Add(_tier);
            return request;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            var unlockData = new UnlockCubeData();
            uint index = 0;
            // On a nonzero status the answer still goes through succeed, with success false and
            // the existing cached balances, so techPoints and unlockedCubes must already be
            // loaded.
            if (mex.GetInt(index++) != 0)
                unlockData.success = false;
            else
            {
                unlockData.success = true;
                TechPointsRequestParser.ParseTechPointMessage(mex, index, out CacheDTO.techPoints);
                CacheDTO.unlockedCubes.Add(_cubeToUnlock);
            }
            unlockData.techPointBalance = new Dictionary<uint, uint>(CacheDTO.techPoints);
            unlockData.unlockedCubes = CacheDTO.unlockedCubes.ToArray();

            _onSuccessCallback = () =>
            {
                var answer = _answer as IServiceAnswer<UnlockCubeData>;
                if (answer != null && answer.succeed != null)
                    answer.succeed(unlockData);
            };
        }
    }
}
