/*
 * Completes a lose report locally by calling the parameterless succeed callback, if set, without
 * sending anything; the injected dependency is ignored.
 */
using Svelto.ServiceLayer;

namespace Services.Web
{
    class SinglePlayer_ReportLoseRequest : IReportLoseRequest
    {
        private IServiceAnswer _answer;

        public void Inject(ReportLoseDependency dependency) { }

        public IServiceRequest SetAnswer(IServiceAnswer answer)
        {
            _answer = answer;
            return this;
        }

        public void Execute()
        {
            if (_answer != null && _answer.succeed != null)
            {
                _answer.succeed();
            }
        }
    }
}
